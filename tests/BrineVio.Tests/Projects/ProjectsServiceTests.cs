/*
 * Checks what the projects service and facade do to rows and files held by the local
 * ProjectsFixture. Each test builds a new fixture and seeds rows straight into it with Insert. It
 * then resolves IProjectsService or IProjectFacade with Get and checks the outcome through the
 * service or by reading whole tables with All. The measurement test follows one position's Ist and
 * Diff through create, update and delete. The deletion test also places photo files with File and
 * checks which of them survive.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BrineVio.Core.Models.Azure;
using BrineVio.Core.Services.Projects;
using BrineVio.Tests.Support;
using Xunit;

namespace BrineVio.Tests.Projects
{
    /// <summary>
    /// ProjectsService and ProjectFacade on the local offline store: what is listed, recomputed and deleted.
    /// </summary>
    public class ProjectsServiceTests
    {
        /// <summary>
        /// Defaults make a running, unfinished project, which is what the listing test counts as
        /// listed; the description is built from the key.
        /// </summary>
        static ProjectTableModel Project(string key, string order, bool exec = true, bool end = false) =>
            new ProjectTableModel { PrjKey = key, AuftrNr = order, PrjDescr = "Projekt " + key, StExec = exec, StEnd = end };

        /// <summary>
        /// Soll may be null for a position without a target; Gliederung1 is fixed to "EG" so a test
        /// can check that measurements copy it.
        /// </summary>
        static ProjectDataTableModel Data(string key, string nr, decimal? soll, decimal? diff = null) =>
            new ProjectDataTableModel { FkPrjKey = key, Nr = nr, HPos = "100", Text = "Wand", EinH = "m2", Soll = soll, Diff = diff, Gliederung1 = "EG" };

        /// <summary>
        /// Links the measurement to its position three ways: key, Nr and row Id. Inserting it
        /// directly skips the service, so no Ist or Diff is recomputed.
        /// </summary>
        static ProjectMeasurementDataTableModel Measurement(ProjectDataTableModel parent, decimal menge) =>
            new ProjectMeasurementDataTableModel { FkPrjKey = parent.FkPrjKey, FkNr = parent.Nr, ProjectDataGuid = parent.Id, Menge = menge, SavedDate = DateTime.Today };

        [Fact]
        public async Task OnlyRunningUnfinishedProjectsAreListed()
        {
            using var app = new ProjectsFixture();
            await app.Insert(Project("P1", "2"));
            await app.Insert(Project("P2", "1"));
            await app.Insert(Project("P3", "3", exec: false));
            await app.Insert(Project("P4", "4", end: true));

            var listed = await app.Get<IProjectsService>().GetAllProjectsAsync();

            // Keys are sorted before comparing because P2 has the lower order number, so the
            // listing's own order is not asserted. P3 drops out through StExec false and P4
            // through StEnd true.
            Assert.Equal(new[] { "P1", "P2" }, listed.Select(p => p.PrjKey).OrderBy(k => k));
        }

        [Fact]
        public async Task MeasurementChangesRecomputeTheirPositionsIstAndDiff()
        {
            using var app = new ProjectsFixture();
            var service = app.Get<IProjectsService>();
            var wall = await app.Insert(Data("P1", "110", 10));
            var free = await app.Insert(Data("P1", "120", null, diff: 1));
            // Re-reads the row by Id, so persisted values are checked. The `is var` pattern always
            // matches, so a null Ist or Diff throws on .Value rather than yielding default.
            async Task<(decimal, decimal)> IstDiff(ProjectDataTableModel pd) =>
                await service.GetProjectDataAsync(pd.Id) is var r ? (r.Ist.Value, r.Diff.Value) : default;

            var a = await service.CreateMeasurementDataAsync(wall, "a", 3, "", DateTime.Today);
            await service.CreateMeasurementDataAsync(wall, "b", 4.5m, "1.500*3.000", DateTime.Today);
            // Ist is the sum of the measured quantities, 3 + 4.5 = 7.5, and Diff is Soll minus
            // Ist, 10 − 7.5 = 2.5. The formula text does not feed the quantity.
            Assert.Equal((7.5m, 2.5m), await IstDiff(wall));
            Assert.Equal(("110", "EG", wall.Id), (a.FkNr, a.Gliederung1, a.ProjectDataGuid));

            a.Menge = 5;
            Assert.True(await service.UpdateMeasurementDataAsync(a));
            // After the update the sum is 5 + 4.5 = 9.5, so Diff is 10 − 9.5 = 0.5.
            Assert.Equal((9.5m, 0.5m), await IstDiff(wall));

            Assert.True(await service.DeleteMeasurementDataAsync(a.Id));
            // Deleting the same Id again reports false, because the row is already gone.
            Assert.False(await service.DeleteMeasurementDataAsync(a.Id));
            // Only the 4.5 measurement remains, so Diff is 10 − 4.5 = 5.5.
            Assert.Equal((4.5m, 5.5m), await IstDiff(wall));

            await service.CreateMeasurementDataAsync(free, "c", 2, "", DateTime.Today);
            // With no Soll, Ist becomes 2 but Diff keeps its seeded 1 instead of being recomputed.
            Assert.Equal((2m, 1m), await IstDiff(free));
        }

        [Fact]
        public async Task DeletingAProjectRemovesItsRowsMeasurementsAndLocalPhotosOnly()
        {
            using var app = new ProjectsFixture();
            var p1 = await app.Insert(Project("P1", "1"));
            var p2 = await app.Insert(Project("P2", "2"));
            var d1 = await app.Insert(Data("P1", "110", 10));
            var d2 = await app.Insert(Data("P2", "510", 10));
            await app.Insert(Measurement(d1, 1));
            var kept = await app.Insert(Measurement(d2, 2));
            // Both photos sit under the position number "110", one in a row-Id subfolder and one
            // directly in it, and both must go. The "510" photo belongs to P2.
            var photos = new[] { app.File("Photos", "110", d1.Id, "a.jpg"), app.File("Photos", "110", "b.jpg") };
            var other = app.File("Photos", "510", d2.Id, "c.jpg");
            var facade = app.Get<IProjectFacade>();

            // An unknown key fails and leaves both projects in place.
            Assert.False((await facade.DeleteAllProjectDataAsync("P9")).IsSuccess);
            Assert.Equal(2, (await app.All<ProjectTableModel>()).Count);

            Assert.True((await facade.DeleteAllProjectDataAsync("P1")).IsSuccess);
            Assert.Equal(new[] { p2.Id }, (await app.All<ProjectTableModel>()).Select(p => p.Id));
            Assert.Equal(new[] { d2.Id }, (await app.All<ProjectDataTableModel>()).Select(p => p.Id));
            Assert.Equal(new[] { kept.Id }, (await app.All<ProjectMeasurementDataTableModel>()).Select(p => p.Id));
            // Passes File.Exists as the predicate, so no path in photos may still exist.
            Assert.DoesNotContain(photos, File.Exists);
            Assert.True(File.Exists(other));
        }
    }
}
