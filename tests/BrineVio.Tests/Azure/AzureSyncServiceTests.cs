/*
 * Drives the app's Azure table and picture sync end to end through AzureApp, which each test
 * builds, sometimes from a seed of server rows, and disposes at its end. Tests first pull with
 * SyncTablesAsync and app.Filter, then change rows through Projects or Pictures. They judge the
 * result by the count of queued operations, the local store, and the server as read through
 * ServerAsync or a blob client. Some server rows are written directly over HTTP to set up states
 * the app did not create, such as a remote edit that makes the next push conflict.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Azure.Storage;
using Azure.Storage.Blobs;
using BrineVio.Core.AResources.Constants;
using BrineVio.Core.Models.Azure;
using BrineVio.Tests.Support;
using Xunit;

namespace BrineVio.Tests.Azure
{
    /// <summary>
    /// Table and picture sync of the app's Azure services against the tables server and Azurite on 127.0.0.1.
    /// </summary>
    public class AzureSyncServiceTests
    {
        /// <summary>
        /// Only P1 and D1 are expected to reach the store. P2, D2 and M2 carry user u2 and P3
        /// carries domain DOM2, so M2 stays on the server although it points at D1.
        /// </summary>
        private const string Seed = @"{
 ""project"": [
  { ""id"": ""P1"", ""prj_key"": ""PK1"", ""st_exec"": true, ""st_end"": false, ""prj_mysorbauser"": ""u1"", ""prj_kdnr"": ""4711"", ""prj_domain"": ""DOM1"" },
  { ""id"": ""P2"", ""prj_key"": ""PK2"", ""st_exec"": true, ""st_end"": false, ""prj_mysorbauser"": ""u2"", ""prj_kdnr"": ""4711"", ""prj_domain"": ""DOM1"" },
  { ""id"": ""P3"", ""prj_key"": ""PK3"", ""st_exec"": true, ""st_end"": false, ""prj_mysorbauser"": ""u1"", ""prj_kdnr"": ""4711"", ""prj_domain"": ""DOM2"" } ],
 ""project_data"": [
  { ""id"": ""D1"", ""fk_prj_key"": ""PK1"", ""nr"": ""10"", ""text"": ""Wall"", ""soll"": 10, ""prj_mysorbauser"": ""u1"", ""prj_kdnr"": ""4711"", ""prj_domain"": ""DOM1"" },
  { ""id"": ""D2"", ""fk_prj_key"": ""PK2"", ""nr"": ""10"", ""text"": ""Roof"", ""soll"": 5, ""prj_mysorbauser"": ""u2"", ""prj_kdnr"": ""4711"", ""prj_domain"": ""DOM1"" } ],
 ""project_ausmass"": [
  { ""id"": ""M2"", ""project_data_guid"": ""D1"", ""fk_nr"": ""10"", ""menge"": 99, ""prj_mysorbauser"": ""u2"", ""prj_kdnr"": ""4711"", ""prj_domain"": ""DOM1"" } ]
}";

        /// <summary>
        /// Counts the operations queued in the local store that have not been pushed yet.
        /// </summary>
        private static async Task<long> Pending(AzureApp app) => await app.Sync.GetPendingOperationsAsync();

        [Fact]
        public async Task PushedMeasurementComesBackIntoAClearedStoreWithoutOtherUsersRows()
        {
            using (var app = new AzureApp(Seed))
            {
                // The first pull fills the store, so D1 can be read and measured.
                Assert.True((await app.Sync.SyncTablesAsync(app.Filter)).IsSuccess);
                var d1 = await app.Projects.GetProjectDataAsync("D1");
                // This one create queues two operations, and the sync below pushes both of them.
                var m = await app.Projects.CreateMeasurementDataAsync(d1, "north", 3.5m, "1.5+2", DateTime.Now);
                Assert.Equal(2, await Pending(app));

                Assert.True((await app.Sync.SyncTablesAsync(app.Filter)).IsSuccess);
                Assert.Equal(0, await Pending(app));
                // There have been two SyncTablesAsync calls so far and two indicator starts, and
                // the indicator is off again after them.
                Assert.True(app.Indicator.Started == 2 && !app.Indicator.IsRunning);

                // Emptying the store makes the next sync rebuild it from the server alone, which
                // the null D1 confirms.
                await app.EasyTables.InvokeOperationAsync(app.EasyTables.ClearSyncStoreAsync);
                Assert.Null(await app.Projects.GetProjectDataAsync("D1"));
                Assert.True((await app.Sync.SyncTablesAsync(app.Filter)).IsSuccess);

                // The refilled store has P1 only. D2 and the seed's M2 of user u2 are not pulled,
                // so the single D1 measurement is the one pushed earlier, with its values kept.
                Assert.Equal(new[] { "PK1" }, (await app.Projects.GetAllProjectsAsync()).Select(p => p.PrjKey));
                Assert.Null(await app.Projects.GetProjectDataAsync("D2"));
                var back = Assert.Single(await app.Projects.GetAllMeasurementDataAsync("D1"));
                Assert.Equal((m.Id, 3.5m, "north", "1.5+2"), (back.Id, back.Menge, back.Text, back.Formel));
                d1 = await app.Projects.GetProjectDataAsync("D1");
                // Diff is Soll minus Ist: 10 - 3.5 = 6.5, as pulled back from the server.
                Assert.Equal((3.5m, 6.5m), (d1.Ist, d1.Diff));
            }
        }

        [Fact]
        public async Task PushConflictRevertsTheLocalRowToTheServersCopy()
        {
            using (var app = new AzureApp(Seed))
            {
                await app.Sync.SyncTablesAsync(app.Filter);
                // Editing D1 on the server after the pull leaves the local copy stale, so pushing
                // the local D1 change below meets a conflict.
                using (var client = new HttpClient())
                {
                    var body = new StringContent(@"{""text"":""Wall (office)"",""soll"":20}", Encoding.UTF8, "application/json");
                    (await client.PatchAsync(app.Tables.BaseUrl + "/tables/project_data/D1", body)).EnsureSuccessStatusCode();
                }

                var m = await app.Projects.CreateMeasurementDataAsync(await app.Projects.GetProjectDataAsync("D1"), "north", 3.5m, null, DateTime.Now);
                // The conflict makes the whole sync report failure.
                Assert.False((await app.Sync.SyncTablesAsync(app.Filter)).IsSuccess);

                var d1 = await app.Projects.GetProjectDataAsync("D1");
                // The local D1 now matches the server's text and Soll and has no Ist. Nothing
                // stays queued, and the measurement's insert still reached the server.
                Assert.Equal(("Wall (office)", 20m, (decimal?)null), (d1.Text, d1.Soll, d1.Ist));
                Assert.Equal(0, await Pending(app));
                Assert.Contains(m.Id, await app.ServerAsync("/tables/project_ausmass"));
            }
        }

        [Fact]
        public async Task UnreachableServerFailsAndKeepsTheLocalChanges()
        {
            using (var app = new AzureApp(Seed))
            {
                await app.Sync.SyncTablesAsync(app.Filter);
                // Stopping the tables server after the pull makes the next push fail to connect.
                app.StopTables();
                await app.Projects.CreateMeasurementDataAsync(await app.Projects.GetProjectDataAsync("D1"), "north", 3.5m, null, DateTime.Now);

                Assert.False((await app.Sync.SyncTablesAsync(app.Filter)).IsSuccess);
                // Both queued operations and the local Ist survive the failure, and the indicator
                // is off again.
                Assert.Equal(2, await Pending(app));
                Assert.Equal(3.5m, (await app.Projects.GetProjectDataAsync("D1")).Ist);
                Assert.False(app.Indicator.IsRunning);
            }
        }

        [Fact]
        public async Task PictureRowsArePulledOnlyWhenTheirTableIsAsked()
        {
            using (var app = new AzureApp(Seed))
            {
                using (var client = new HttpClient())
                {
                    // The picture row exists only on the server, so only a pull can bring it into
                    // the store.
                    var body = new StringContent(@"{""id"":""I1"",""project_data_id"":""D1"",""project_data_nr"":""10"",""filename"":""a.jpg"",""prj_mysorbauser"":""u1"",""prj_kdnr"":""4711"",""prj_domain"":""DOM1""}",
                        Encoding.UTF8, "application/json");
                    (await client.PostAsync(app.Tables.BaseUrl + "/tables/project_pictures", body)).EnsureSuccessStatusCode();
                }
                // The table handle is taken before the syncs and read after each of them.
                var pictures = await app.EasyTables.GetTableAsync<ProjectPictureTableModel>();

                // A sync limited to the data table leaves the picture table empty; naming the
                // picture type pulls its row.
                Assert.True((await app.Sync.SyncTablesAsync(app.Filter, typeof(ProjectDataTableModel))).IsSuccess);
                Assert.Empty(await pictures.CreateQuery().ToListAsync());
                Assert.True((await app.Sync.SyncTablesAsync(app.Filter, typeof(ProjectPictureTableModel))).IsSuccess);
                Assert.Equal("a.jpg", Assert.Single(await pictures.CreateQuery().ToListAsync()).FileName);
            }
        }

        [Fact]
        public async Task PictureIsUploadedThenDeletedWithItsBlobRowAndFile()
        {
            using (var app = new AzureApp(Seed, blobs: true))
            {
                await app.Sync.SyncTablesAsync(app.Filter);
                // The temp file holds five known bytes, and the uploaded blob must hold them
                // unchanged.
                var source = Path.Combine(Repo.TempFolder(), "camera.jpg");
                File.WriteAllBytes(source, new byte[] { 0xFF, 0xD8, 1, 2, 3 });
                var added = await app.Pictures.AddPictureToMeasurementDataAsync("10", "D1", source, () => Task.FromResult<Stream>(File.OpenRead(source)), true);
                // The source file is gone after a successful add, and only the picture row is
                // queued.
                Assert.False(File.Exists(source));
                Assert.Equal(1, await Pending(app));

                // SyncPicturesAsync uploads the file, and the table sync then pushes the row,
                // leaving nothing queued.
                Assert.True((await app.Sync.SyncPicturesAsync(app.Filter)).IsSuccess);
                Assert.True((await app.Sync.SyncTablesAsync(app.Filter)).IsSuccess);
                Assert.Equal(0, await Pending(app));
                // The blob is read directly from Azurite with the app's own account constants and
                // the blob name that the add returned.
                var blob = new BlobContainerClient(new Uri($"{app.Blobs.BaseUrl}/{Constants.AzureBlobAccountName}/{Constants.AzurePicturesContainerName}"),
                    new StorageSharedKeyCredential(Constants.AzureBlobAccountName, Constants.AzureBlobAccountKey)).GetBlobClient(added.BlobName);
                Assert.Equal(new byte[] { 0xFF, 0xD8, 1, 2, 3 }, (await blob.DownloadContentAsync()).Value.Content.ToArray());
                Assert.Contains(added.FileName, await app.ServerAsync("/tables/project_pictures"));

                var picture = Assert.Single(await app.Pictures.GetImagesAsync("10", "D1"));
                // Deleting an uploaded picture removes its blob and its local file at once and
                // queues one deletion, which the next table sync pushes to the server.
                Assert.True(picture.IsUploaded);
                Assert.True((await app.Pictures.DeleteAsync(picture)).IsSuccess);
                Assert.False((await blob.ExistsAsync()).Value);
                Assert.False(File.Exists(picture.FilePath));
                Assert.Equal(1, await Pending(app));
                Assert.True((await app.Sync.SyncTablesAsync(app.Filter)).IsSuccess);
                Assert.DoesNotContain(added.FileName, await app.ServerAsync("/tables/project_pictures"));
            }
        }

        [Fact]
        public async Task APictureThatCannotBeCopiedKeepsItsOriginal()
        {
            using (var app = new AzureApp())
            {
                var source = Path.Combine(Repo.TempFolder(), "camera.jpg");
                File.WriteAllBytes(source, new byte[] { 0xFF, 0xD8, 1, 2, 3 });

                // When the stream factory throws, the add returns null and the source file stays,
                // unlike after a successful add.
                Assert.Null(await app.Pictures.AddPictureToMeasurementDataAsync("10", "D1", source, () => throw new IOException("cannot be read"), true));
                Assert.True(File.Exists(source));
            }
        }
    }
}
