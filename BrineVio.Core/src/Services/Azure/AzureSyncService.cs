/*
 * Keeps this device's data in step with Azure, and reports progress to the UI. Pictures are
 * handled first by finding local image files that have no row in the picture table yet. Each such
 * file is uploaded to blob storage, and then a picture row is inserted that points at its project
 * data and project. Tables are handled by pushing all queued local changes once, then pulling each
 * requested table through a filter built from the caller's filter data. The two flags
 * IsPicturesSyncRunning and IsTablesSyncRunning are set for the length of each run and combined
 * into IsSyncRunning, which drives the activity indicator.
 */
using Microsoft.Extensions.Logging;
using Microsoft.WindowsAzure.MobileServices;
using Microsoft.WindowsAzure.MobileServices.Sync;
using BrineVio.Core.Adapters;
using BrineVio.Core.Helpers;
using BrineVio.Core.Localization;
using BrineVio.Core.Models.Azure;
using BrineVio.Core.Models.Azure.Filters;
using BrineVio.Core.Services.Pictures;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials.Interfaces;

namespace BrineVio.Core.Services.Azure
{
    /// <summary>
    /// Raises PropertyChanged only for IsSyncRunning, through UpdateSyncIndicator; the two separate
    /// flags never raise their own change event.
    /// </summary>
    public class AzureSyncService : IAzureSyncService, INotifyPropertyChanged
    {
        #region Fields

        private readonly ILogger<AzureSyncService> _log;

        private readonly IAzureEasyTablesService _azureService;
        private readonly IAzureBlobStorageService _blobStorageService;
        private readonly IPicturesService _picturesService;

        private readonly IAzureTablesFilterFactory _azureFilterFactory;
        private readonly IConnectivity _connectivity;

        private readonly IActivityIndicatorViewAdapter _activityIndicatorAdapter;
        private readonly INetworkStatsAdapter _networkStatsAdapter;

        /// <summary>
        /// Built once in the constructor from the locale adapter, and used only for the offline
        /// failure message.
        /// </summary>
        private readonly LocalizedResources _resources;

        /// <summary>
        /// Backing fields for the two run flags; write them through the properties so the indicator
        /// follows every change.
        /// </summary>
        private bool _isPicturesSyncRunning = false;
        private bool _isTablesSyncRunning = false;

        #endregion Fields

        #region Properties

        #region IAzureSyncService

        public bool IsPicturesSyncRunning
        {
            get => _isPicturesSyncRunning;
            // There is no equality check, so setting the same value again still raises the event
            // and rewrites the indicator.
            set
            {
                _isPicturesSyncRunning = value;
                UpdateSyncIndicator();
            }
        }

        public bool IsTablesSyncRunning
        {
            get => _isTablesSyncRunning;
            set
            {
                _isTablesSyncRunning = value;
                UpdateSyncIndicator();
            }
        }

        #endregion IAzureSyncService

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        #endregion INotifyPropertyChanged

        /// <summary>
        /// True while either run is active. If pictures finish while tables are still syncing, this
        /// stays true until the table run ends.
        /// </summary>
        public bool IsSyncRunning => IsPicturesSyncRunning || IsTablesSyncRunning;

        #endregion Properties

        #region Contructor

        public AzureSyncService(ILogger<AzureSyncService> log,
                                IAzureEasyTablesService azureService,
                                IAzureBlobStorageService blobStorageService,
                                IPicturesService picturesService,
                                IAzureTablesFilterFactory azureFilterFactory,
                                IConnectivity connectivity,
                                ILocaleAdapter localeAdapter,
                                IActivityIndicatorViewAdapter activityIndicatorAdapter,
                                INetworkStatsAdapter networkStatsAdapter)
        {
            _log = log;

            _blobStorageService = blobStorageService;
            _picturesService = picturesService;
            _azureService = azureService;

            _azureFilterFactory = azureFilterFactory;
            _connectivity = connectivity;

            _activityIndicatorAdapter = activityIndicatorAdapter;
            _networkStatsAdapter = networkStatsAdapter;

            _resources = new LocalizedResources(localeAdapter);
        }

        #endregion Contructor

        #region IAzureSyncService

        /// <summary>
        /// Sums two counts: local image files with no picture row, taken across every project data
        /// number the pictures service knows of, and operations still queued in the sync context.
        /// For example, 3 unsent images and 5 queued table changes give 8.
        /// </summary>
        public async Task<long> GetPendingOperationsAsync()
        {
            var images = await GetNotUploadedImagesAsync();
            var pendingOperations = await _azureService.InvokeOperationAsync(async () =>
            {
                var client = await _azureService.GetMobileServiceClientAsync();
                return client.SyncContext.PendingOperations;
            });
            // A null image list counts as zero, so the total is then just the queued operation
            // count.
            return (images?.Count ?? 0) + pendingOperations;
        }

        public Task<AzureSyncResult> SyncPicturesAsync(IAzureSyncFilterable filterData)
        {
            // The argument check runs before Task.Run, so a null filter throws to the caller at
            // once instead of faulting the returned task.
            if (filterData == null) throw new ArgumentNullException(nameof(filterData));

            // Task.Run returns the inner task's AzureSyncResult. Errors during the upload are
            // caught inside UploadImagesAsync, so they come back as a Failed result rather than an
            // exception.
            return Task.Run(() => UploadImagesAsync(filterData));
        }

        public Task<AzureSyncResult> SyncPicturesAsync(IAzureSyncFilterable filterData, string projectDataNr)
        {
            if (filterData == null) throw new ArgumentNullException(nameof(filterData));
            return Task.Run(() => UploadImagesAsync(filterData, projectDataNr));
        }

        public Task<AzureSyncResult> SyncPicturesAsync(IAzureSyncFilterable filterData, string projectDataNr, string projectDataId)
        {
            if (filterData == null) throw new ArgumentNullException(nameof(filterData));
            // An id alone is refused. With no number, every known project data number would be
            // walked, and the single requested id would then be applied under each one. For
            // example, (null, "x") throws, while ("n", null) and ("n", "x") are both accepted.
            if (projectDataNr == null && projectDataId != null)
                throw new ArgumentException($"{nameof(projectDataNr)} cannot be null while {nameof(projectDataId)} is not null");
            return Task.Run(() => UploadImagesAsync(filterData, projectDataNr, projectDataId));
        }

        public Task<AzureSyncResult> SyncTablesAsync(IAzureSyncFilterable filterData, params Type[] tableTypes)
        {
            if (filterData == null) throw new ArgumentNullException(nameof(filterData));
            if (tableTypes == null) throw new ArgumentNullException(nameof(tableTypes));

            // An empty array selects all four tables; InternalSyncAsync pulls them in its own
            // fixed order, whatever order is given here.
            var tables = tableTypes == null || tableTypes.Length == 0
                                      ? new Type[]
                                            {
                                                typeof(ProjectTableModel),
                                                typeof(ProjectMeasurementDataTableModel),
                                                typeof(ProjectDataTableModel),
                                                typeof(ProjectPictureTableModel)
                                            }
                                      : tableTypes;

            return _azureService.InvokeOperationAsync(() => InternalSyncAsync(filterData, tables));
        }

        #endregion IAzureSyncService

        #region Private members

        #region Upload images

        /// <summary>
        /// A null projectDataNr scans every project data number, and a null projectDataId scans
        /// every id under each number. Being offline returns a localized failure before the running
        /// flag is set, so the indicator does not flicker.
        /// </summary>
        private async Task<AzureSyncResult> UploadImagesAsync(IAzureSyncFilterable filterData, string projectDataNr = null, string projectDataId = null)
        {
            if (!_connectivity.IsConnected()) return AzureSyncResult.Failed(_resources[LocalizedResourceKey.AzureSyncServiceOffline]);

            try
            {
                // Set inside try so that the finally clears it on success, on failure and on every
                // return path.
                IsPicturesSyncRunning = true;

                var images = await GetNotUploadedImagesAsync(projectDataNr, projectDataId);

                // One stopwatch is reset for each image, so each logged time covers only that
                // file's blob upload, not the row insert that follows.
                Stopwatch sw = new Stopwatch();
                foreach (var notUploadedImage in images)
                {
                    sw.Reset();
                    sw.Start();
                    // The blob model is built from number, id and local path. A null id stands for
                    // a file filed directly under the project data number.
                    await _blobStorageService.UploadFileAsync(new AzureBlobPictureModel(notUploadedImage.ProjectDataNr,
                                                                                        notUploadedImage.ProjectDataId,
                                                                                        notUploadedImage.ImageFilePath));
                    sw.Stop();
                    _log.LogDebug("Image {0} was uploaded in {1} milliseconds", notUploadedImage.ImageFileName, sw.ElapsedMilliseconds);
                    _networkStatsAdapter.LogNetworkCall("IAzureBlobStorageService.UploadFileAsync", sw.ElapsedMilliseconds);

                    // Inserted only after the upload has completed, so a picture row never exists
                    // for a file whose upload threw. The inserted row is what later makes
                    // GetNotUploadedImagesAsync skip the file.
                    await SaveAzureImageInfoAsync(filterData, notUploadedImage);
                }

                return AzureSyncResult.Success;
            }
            catch (Exception ex)
            {
                _log.LogError(ex, "Cannot upload images to Azure Blob Storage");
                return AzureSyncResult.Failed(ex.Message);
            }
            finally
            {
                IsPicturesSyncRunning = false;
            }
        }

        /// <summary>
        /// Finds the project data row, then its project, then inserts a picture row that copies the
        /// user, customer and domain fields from the filter data. It relies on tables already
        /// pulled by a table sync.
        /// </summary>
        private Task SaveAzureImageInfoAsync(IAzureSyncFilterable filterData, NotUploadedImageModel notUploadedImage)
        {
            return _azureService.InvokeOperationAsync(async () =>
            {
                var pictureTable = await _azureService.GetTableAsync<ProjectPictureTableModel>();
                var projectDataTable = await _azureService.GetTableAsync<ProjectDataTableModel>();
                var projectTable = await _azureService.GetTableAsync<ProjectTableModel>();

                ProjectDataTableModel projectData;
                // Without an id, the first row with a matching number is used. With an id, both
                // number and id must match.
                if (notUploadedImage.ProjectDataId == null)
                {
                    projectData = (await projectDataTable.Where(pd => pd.Nr == notUploadedImage.ProjectDataNr)
                                                         .Take(1)
                                                         .ToListAsync())
                                         .FirstOrDefault();
                }
                else
                {
                    projectData = (await projectDataTable.Where(pd => pd.Nr == notUploadedImage.ProjectDataNr
                                                                   && pd.Id == notUploadedImage.ProjectDataId)
                                                         .Take(1)
                                                         .ToListAsync())
                                         .FirstOrDefault();
                }

                // A missing row is logged and the method returns normally. The upload is still
                // counted as a success, but with no picture row the same file will be listed as
                // not uploaded and sent again next time.
                if (projectData == null)
                {
                    _log.LogError("Cannot find a ProjectDataTableModel instance for nr = {0} and id = {1}",
                                        notUploadedImage.ProjectDataNr, notUploadedImage.ProjectDataId);
                    return;
                }

                // The project is resolved through the project data's foreign key, so the picture
                // row can carry both the project's Id and its PrjKey.
                var project = (await projectTable.Where(p => p.PrjKey == projectData.FkPrjKey)
                                                 .Take(1)
                                                 .ToListAsync())
                                .FirstOrDefault();
                if (project == null)
                {
                    _log.LogError("Cannot find a ProjectTableModel instance for PrjKey = {0}",
                                        projectData.FkPrjKey);
                    return;
                }

                // The new row is inserted through the table service, so the server only sees it
                // once a table sync pushes the queued insert.
                await pictureTable.InsertAsync(new ProjectPictureTableModel
                {
                    PrjMySeldenorUser = filterData.MySeldenorUser,
                    PrjKdnr = filterData.KdNr,
                    PrjDomain = filterData.Domain,
                    ProjectDataId = notUploadedImage.ProjectDataId,
                    ProjectDataNr = notUploadedImage.ProjectDataNr,
                    ProjectId = project.Id,
                    ProjectPrjKey = project.PrjKey,
                    FileName = notUploadedImage.ImageFileName
                });
            });
        }

        /// <summary>
        /// Builds the work list for uploads. For each project data number, it first checks files
        /// stored under the number alone, then files under each of its project data ids.
        /// </summary>
        private Task<IList<NotUploadedImageModel>> GetNotUploadedImagesAsync(string requestedProjectDataNr = null, string requestedProjectDataId = null)
        {
            return _azureService.InvokeOperationAsync(async () =>
            {
                var rvalue = new List<NotUploadedImageModel>();

                var pictureTable = await _azureService.GetTableAsync<ProjectPictureTableModel>();
                var projectDataTable = await _azureService.GetTableAsync<ProjectDataTableModel>();

                // A requested number narrows the scan to that one number; otherwise the pictures
                // service supplies every number that has local pictures.
                var projectDataNrs = requestedProjectDataNr == null ? await _picturesService.GetProjectDataNrsAsync()
                                                                    : new[] { requestedProjectDataNr };

                foreach (var projectDataNr in projectDataNrs)
                {
                    // Local helper that shares rvalue and the current loop's projectDataNr. It
                    // adds each path that has no picture row for the given id and file name.
                    async Task AddAsync(string projectDataId, string[] picturePaths)
                    {
                        foreach (string picturePath in picturePaths)
                        {
                            var pictureName = Path.GetFileName(picturePath);

                            // A file counts as uploaded when any row has the same ProjectDataId
                            // and file name. Take(1) is used because only existence matters. For a
                            // null id, the match is on rows whose id is null.
                            bool isUploaded = (await pictureTable.Where(pt => pt.ProjectDataId == projectDataId && pt.FileName == pictureName)
                                                                 .Take(1)
                                                                 .ToListAsync())
                                                    .Count > 0;
                            if (!isUploaded)
                            {
                                rvalue.Add(new NotUploadedImageModel(projectDataNr, projectDataId, picturePath, pictureName));
                            }
                        }
                    }

                    var localFilePaths = await _picturesService.GetLocalFilesAsync(projectDataNr);
                    // Files under the number alone are recorded with a null id, which matches how
                    // SaveAzureImageInfoAsync chooses its number-only lookup.
                    await AddAsync(null, localFilePaths);

                    // A requested id replaces the enumeration of ids for the number; files under
                    // the number alone are still checked before this step.
                    var projectDataIds = requestedProjectDataId == null ? await _picturesService.GetProjectDataIdsAsync(projectDataNr)
                                                                        : new[] { requestedProjectDataId };

                    foreach (var projectDataId in projectDataIds)
                    {
                        var localFileProjectDataPaths = await _picturesService.GetLocalFilesAsync(projectDataNr, projectDataId);
                        await AddAsync(projectDataId, localFileProjectDataPaths);
                    }
                }

                // Cast so the lambda's result type matches the IList return type that
                // InvokeOperationAsync is expected to return.
                return (IList<NotUploadedImageModel>)rvalue;
            });
        }

        #endregion Upload images

        #region Sync tables

        /// <summary>
        /// Each access builds a fresh options object. It caps each pulled page at 500 records, so
        /// larger tables arrive over several requests.
        /// </summary>
        private PullOptions DefaultPullOptions => new PullOptions
        {
            MaxPageSize = 500,
        };

        /// <summary>
        /// Pushes every queued local change once, then pulls only the requested tables, in this
        /// order: project, measurement data, project data, pictures. Pulling after the push means
        /// the server already holds local edits when fresh copies come down.
        /// </summary>
        private async Task<AzureSyncResult> InternalSyncAsync(IAzureSyncFilterable filterData, params Type[] tableTypes)
        {
            if (!_connectivity.IsConnected()) return AzureSyncResult.Failed(_resources[LocalizedResourceKey.AzureSyncServiceOffline]);

            var tableNames = string.Join(", ", tableTypes.Select(t => t.Name));
            _log.LogDebug("Syncing tables " + tableNames);

            // Set after the offline check but before try; the finally clears it for both success
            // and failure.
            IsTablesSyncRunning = true;

            try
            {
                var client = await _azureService.GetMobileServiceClientAsync();
                Stopwatch sw = new Stopwatch();

                sw.Start();
                // The push covers the whole sync context, not just the requested tables, so
                // changes from other tables are sent too.
                await client.SyncContext.PushAsync();
                sw.Stop();
                _log.LogDebug($"SyncAll - {nameof(IMobileServiceSyncContext.PushAsync)} have been worked {sw.ElapsedMilliseconds} milliseconds");
                _networkStatsAdapter.LogNetworkCall($"{nameof(MobileServiceClient)}.{nameof(MobileServiceClient.SyncContext)}.{nameof(MobileServiceSyncContext.PushAsync)}",
                                                    sw.ElapsedMilliseconds);

                // Each table block repeats the same steps: get the table, build its filter from
                // filterData, pull with the filter's query id and query, then time and log the
                // call. The pull name suffix differs so network stats can tell the tables apart.
                if (tableTypes.Any(t => t == typeof(ProjectTableModel)))
                {
                    var projectTable = await _azureService.GetTableAsync<ProjectTableModel>();
                    var filter = _azureFilterFactory.GetAzureFilter(projectTable, filterData);

                    // Restart zeroes and starts the shared stopwatch, so each logged time covers
                    // one pull only.
                    sw.Restart();
                    await projectTable.PullAsync(filter.QueryId, filter.Query, DefaultPullOptions);
                    sw.Stop();
                    _log.LogDebug($"PullAsync ({filter.QueryId}) have been worked {sw.ElapsedMilliseconds} milliseconds");
                    _networkStatsAdapter.LogNetworkCall($"{nameof(MobileServiceClient)}.{nameof(MobileServiceClient.SyncContext)}.{nameof(MobileServiceSyncContext.PullAsync)}_project",
                                                        sw.ElapsedMilliseconds);
                }

                if (tableTypes.Any(t => t == typeof(ProjectMeasurementDataTableModel)))
                {
                    var projectAusmassTable = await _azureService.GetTableAsync<ProjectMeasurementDataTableModel>();
                    var filter = _azureFilterFactory.GetAzureFilter(projectAusmassTable, filterData);

                    sw.Restart();
                    await projectAusmassTable.PullAsync(filter.QueryId, filter.Query, DefaultPullOptions);
                    sw.Stop();
                    _log.LogDebug($"PullAsync ({filter.QueryId}) have been worked {sw.ElapsedMilliseconds} milliseconds");
                    _networkStatsAdapter.LogNetworkCall($"{nameof(MobileServiceClient)}.{nameof(MobileServiceClient.SyncContext)}.{nameof(MobileServiceSyncContext.PullAsync)}_project_ausmass",
                                                        sw.ElapsedMilliseconds);
                }

                if (tableTypes.Any(t => t == typeof(ProjectDataTableModel)))
                {
                    var projectDataTable = await _azureService.GetTableAsync<ProjectDataTableModel>();
                    var filter = _azureFilterFactory.GetAzureFilter(projectDataTable, filterData);

                    sw.Restart();
                    await projectDataTable.PullAsync(filter.QueryId, filter.Query, DefaultPullOptions);
                    sw.Stop();
                    _log.LogDebug($"PullAsync ({filter.QueryId}) have been worked {sw.ElapsedMilliseconds} milliseconds");
                    _networkStatsAdapter.LogNetworkCall($"{nameof(MobileServiceClient)}.{nameof(MobileServiceClient.SyncContext)}.{nameof(MobileServiceSyncContext.PullAsync)}_project_data",
                                                        sw.ElapsedMilliseconds);
                }

                if (tableTypes.Any(t => t == typeof(ProjectPictureTableModel)))
                {
                    var projectPictureTable = await _azureService.GetTableAsync<ProjectPictureTableModel>();
                    var filter = _azureFilterFactory.GetAzureFilter(projectPictureTable, filterData);

                    sw.Restart();
                    await projectPictureTable.PullAsync(filter.QueryId, filter.Query, DefaultPullOptions);
                    sw.Stop();
                    _log.LogDebug($"PullAsync ({filter.QueryId}) have been worked {sw.ElapsedMilliseconds} milliseconds");
                    _networkStatsAdapter.LogNetworkCall($"{nameof(MobileServiceClient)}.{nameof(MobileServiceClient.SyncContext)}.{nameof(MobileServiceSyncContext.PullAsync)}_project_pictures",
                                                        sw.ElapsedMilliseconds);
                }

                return AzureSyncResult.Success;
            }
            catch (MobileServicePushFailedException ex)
            {
                // A push cancelled by a network error is only logged at debug level, and a push
                // that reports Complete is logged as a warning. Every other status, including a
                // null PushResult, goes through HandlePushFailed for per-error diagnostics. All
                // three paths return Failed with the exception message.
                if (ex.PushResult != null && ex.PushResult.Status == MobileServicePushStatus.CancelledByNetworkError)
                {
                    _log.LogDebug("Azure sync failed, reason is CancelledByNetworkError");
                }
                else if (ex.PushResult != null && ex.PushResult.Status == MobileServicePushStatus.Complete)
                {
                    _log.LogWarning("Azure sync failed, reason is Complete");
                }
                else
                {
                    var diagnosticsInfo = await HandlePushFailed(ex);
                    _log.LogError(ex, "MobileServicePushFailedException occured: " + diagnosticsInfo);
                }

                return AzureSyncResult.Failed(ex.Message);
            }
            catch (Exception ex)
            {
                _log.LogError(ex, "Unable to sync tables " + tableNames);
                return AzureSyncResult.Failed(ex.Message);
            }
            finally
            {
                IsTablesSyncRunning = false;
            }
        }

        /// <summary>
        /// Handle the error that occured during PushAsync and return diagnostic info
        /// </summary>
        /// <param name="ex">Exception from PushAsync</param>
        /// <returns>A string with diagnostic info</returns>
        private async Task<string> HandlePushFailed(MobileServicePushFailedException ex)
        {
            StringBuilder diagnosticsInfo = new StringBuilder();

            diagnosticsInfo.Append($"{nameof(MobileServicePushFailedException)}: {ex.Message}{Environment.NewLine}");

            if (ex.PushResult == null)
            {
                diagnosticsInfo.Append($"ex.{nameof(ex.PushResult)} is null");
            }
            else
            {
                // PushResult is known to be non-null in this branch, so this only reads the error
                // list, which may itself be null.
                var syncErrors = ex.PushResult?.Errors;

                diagnosticsInfo.Append($"ex.{nameof(ex.PushResult)}.{nameof(ex.PushResult.Status)}: {ex.PushResult.Status}{Environment.NewLine}");

                if (syncErrors == null)
                {
                    diagnosticsInfo.Append($"ex.{nameof(ex.PushResult)}.{nameof(ex.PushResult.Errors)} is null{Environment.NewLine}");
                }
                else
                {
                    diagnosticsInfo.Append($"ex.{nameof(ex.PushResult)}.{nameof(ex.PushResult.Errors)}.Count = {ex.PushResult.Errors.Count}{Environment.NewLine}");

                    for (var i = 0; i < syncErrors.Count; i++)
                    {
                        var error = syncErrors[i];

                        try
                        {
                            diagnosticsInfo.Append($"ex.{nameof(ex.PushResult)}.{nameof(ex.PushResult.Errors)}[{i}];")
                                           .Append($" {nameof(error.OperationKind)} = {error.OperationKind}")
                                           .Append($" {nameof(error.Result)} is {(error.Result == null ? "null" : "not null")}");

                            // Only a failed update that carries the server's copy is cancelled.
                            // The local item is replaced with that copy and the queued operation
                            // is removed; inserts and deletes are only described.
                            if (error.OperationKind == MobileServiceTableOperationKind.Update
                                && error.Result != null)
                            {
                                // Update failed, reverting to server's copy.
                                diagnosticsInfo.Append(" Reverting to server's copy...");
                                await error.CancelAndUpdateItemAsync(error.Result);
                            }
                        }
                        catch (Exception creatingDiagnosticsException)
                        {
                            diagnosticsInfo.Append($" Error handling Azure error: {creatingDiagnosticsException.Message}");
                        }
                        finally
                        {
                            // Ends each error's entry with a newline even when the handling above
                            // threw.
                            diagnosticsInfo.Append(Environment.NewLine);
                        }

                        // Reads the item's "id" key; this log line is written once for every sync
                        // error, whatever its operation kind.
                        _log.LogError($"Error executing sync operation. Item: {error.TableName} ({error.Item["id"]}). Operation discarded.");
                    }
                }
            }

            return diagnosticsInfo.ToString();
        }

        #endregion Sync tables

        #endregion Private members

        #region UI

        /// <summary>
        /// Called by both flag setters, so the bound UI and the activity indicator always see the
        /// combined value after either flag changes.
        /// </summary>
        private void UpdateSyncIndicator()
        {
            RaisePropertyChanged(nameof(IsSyncRunning));
            _activityIndicatorAdapter.IsRunning = IsSyncRunning;
        }

        #endregion UI
    }
}
