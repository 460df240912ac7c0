/*
 * Deletes everything stored for one project key: the project row, its project-data rows, the
 * measurement rows linked to those, and the pictures tied to them. DeleteAllProjectDataAsync first
 * gathers all of it inside one Azure operation. It then deletes the pictures one by one through
 * the pictures service, and only when every picture deletion succeeds does it remove the table
 * rows in a second Azure operation. The private readers feed each other: the project-data list
 * supplies the ids used to find measurement rows and the Nr/Id pairs used to find pictures.
 * Failures come back as an AzureSyncResult instead of an exception.
 */
using Microsoft.Extensions.Logging;
using Microsoft.WindowsAzure.MobileServices.Sync;
using BrineVio.Core.Adapters;
using BrineVio.Core.Helpers;
using BrineVio.Core.Models.Azure;
using BrineVio.Core.Services.Azure;
using BrineVio.Core.Services.Pictures;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace BrineVio.Core.Services.Projects
{
    public class ProjectFacade : IProjectFacade
    {
        private readonly ILogger<ProjectFacade> _log;
        private readonly IPicturesService _picturesService;
        private readonly IAzureEasyTablesService _azureService;
        private readonly ILocalFileStorageAdapter _fileStorageAdapter;

        public ProjectFacade(
            ILogger<ProjectFacade> logger,
            IAzureEasyTablesService azureService,
            IPicturesService picturesService,
            ILocalFileStorageAdapter fileStorageAdapter)
        {
            _log = logger;
            _azureService = azureService;
            _picturesService = picturesService;
            _fileStorageAdapter = fileStorageAdapter;
        }

        /// <summary>
        /// If a picture deletion fails, its result is returned unchanged and no table rows are
        /// removed. Any exception, including one from the lookups, becomes AzureSyncResult.Failed
        /// carrying the exception message.
        /// </summary>
        public async Task<AzureSyncResult> DeleteAllProjectDataAsync(string prjKey)
        {
            try
            {
                ProjectTableModel project = null;
                List<ProjectDataTableModel> projectData = null;
                LinkedList<ProjectMeasurementDataTableModel> measurementData = null;
                List<AzureBlobPictureModel> pictureBlobModels = null;

                _log.LogInformation("Beginning extracting project data...");
                // All reads finish before any delete starts. The order inside matters because the
                // measurement and picture lookups need the project-data rows and the project id
                // read first.
                await _azureService.InvokeOperationAsync(async () =>
                {
                    project = await GetProjectAsync(prjKey);
                    projectData = await GetProjectDataAsync(prjKey);
                    measurementData = await GetMeasurementDataAsync(projectData);
                    pictureBlobModels = await GetAllImagesAsync(project.Id, projectData);
                });

                _log.LogInformation("Beginning deleting project images...");
                // Deletion stops at the first failing picture, and pictures already deleted stay
                // deleted.
                foreach (var model in pictureBlobModels)
                {
                    var result = await _picturesService.DeleteAsync(model);
                    if (!result.IsSuccess)
                    {
                        return result;
                    }
                }

                _log.LogInformation("Beginning deleting project data...");
                // Rows are removed child-first: measurement rows, then project-data rows, then the
                // project row last.
                await _azureService.InvokeOperationAsync(async () =>
                {
                    var measurementDataTable = await _azureService.GetTableAsync<ProjectMeasurementDataTableModel>();
                    foreach (var item in measurementData)
                    {
                        await measurementDataTable.DeleteAsync(item);
                    }

                    var projectDataTabe = await _azureService.GetTableAsync<ProjectDataTableModel>();
                    foreach (var item in projectData)
                    {
                        await projectDataTabe.DeleteAsync(item);
                    }

                    var projectTable = await _azureService.GetTableAsync<ProjectTableModel>();
                    await projectTable.DeleteAsync(project);
                });

                _log.LogInformation("Delete operation for prjKey {0} finished", prjKey);
            }
            catch (Exception exc)
            {
                _log.LogError(exc, "Cannot perform delete operation for prjKey {0}", prjKey);
                return AzureSyncResult.Failed(exc.Message);
            }

            return AzureSyncResult.Success;
        }

        #region Private methods

        private async Task<ProjectTableModel> GetProjectAsync(string prjKey)
        {
            var projectTable = await _azureService.GetTableAsync<ProjectTableModel>();

            // Single throws when no project or more than one project has this key. The outer catch
            // then ends the whole delete before anything is removed.
            return (await projectTable.Where(p => p.PrjKey == prjKey).ToListAsync()).Single();
        }

        private async Task<List<ProjectDataTableModel>> GetProjectDataAsync(string prjKey)
        {
            var projectDataTable = await _azureService.GetTableAsync<ProjectDataTableModel>();

            // Returns an empty list when the project has no data rows, in which case no
            // measurement rows or per-row pictures are found.
            return await projectDataTable.Where(pd => pd.FkPrjKey == prjKey).ToListAsync();
        }

        private async Task<LinkedList<ProjectMeasurementDataTableModel>> GetMeasurementDataAsync(
            IEnumerable<ProjectDataTableModel> projectData)
        {
            var measurementDataTable = await _azureService.GetTableAsync<ProjectMeasurementDataTableModel>();
            var measurementData = new LinkedList<ProjectMeasurementDataTableModel>();

            // Runs one query per project-data row, matching measurement rows whose ProjectDataGuid
            // equals that row's Id, and joins all results into one list.
            foreach (var projectDataItem in projectData)
            {
                var measurementDataCollection =
                    await measurementDataTable.Where(md => md.ProjectDataGuid == projectDataItem.Id).ToListAsync();
                measurementData.AppendRange(measurementDataCollection);
            }

            return measurementData;
        }

        private async Task<List<AzureBlobPictureModel>> GetAllImagesAsync(
            string projectId,
            IEnumerable<ProjectDataTableModel> projectData)
        {
            var rvalue = new List<AzureBlobPictureModel>();

            // Example: rows (Nr A, Id 1), (A, 2) and (B, 3) give nrItems A, B and nrIdItems (A,1),
            // (A,2), (B,3). The pairs drive the per-row picture search and the bare numbers drive
            // the per-number search.
            var nrItems = projectData.Select(pd => pd.Nr).Distinct().ToArray();
            var nrIdItems = projectData.Select(pd => (Nr: pd.Nr, Id: pd.Id)).Distinct().ToArray();

            // Pictures from main local storage
            var picturesTable = await _azureService.GetTableAsync<ProjectPictureTableModel>();
            foreach (var item in nrIdItems)
            {
                // Each local file for a project-data row is flagged with whether the pictures
                // table holds a row with the same Nr, Id and file name.
                var localPictures = await _picturesService.GetLocalFilesAsync(item.Nr, item.Id);
                foreach (var pic in localPictures)
                {
                    rvalue.Add(await GetBlobPictureModelAsync(picturesTable, pic, item.Nr, item.Id));
                }
            }

            // Get pictures for measurement results
            foreach (var itemNr in nrItems)
            {
                // Per-number pictures are checked against the pictures table with a null
                // projectDataId.
                var localPictures = await _picturesService.GetLocalFilesAsync(itemNr);
                foreach (var pic in localPictures)
                {
                    rvalue.Add(await GetBlobPictureModelAsync(picturesTable, pic, itemNr, null));
                }
            }

            // Pictures from memory storage
            var memoryPictures = await picturesTable.Where(p => p.ProjectId == projectId).ToListAsync();
            // Table rows for the project that no local file already covers (same Nr, Id and
            // FileName) are added, so pictures known only to the table are also deleted.
            foreach (var model in memoryPictures)
            {
                var exists = rvalue.Any(
                    pm => pm.ProjectDataNr == model.ProjectDataNr && pm.ProjectDataId == model.ProjectDataId
                    && pm.FileName == model.FileName);
                if (!exists)
                {
                    rvalue.Add(await GetBlobPictureModelAsync(model));
                }
            }

            return rvalue;
        }

        /// <summary>
        /// Strips the directory from the path and uses the bare file name, together with Nr and Id,
        /// to look for a matching table row.
        /// </summary>
        private async Task<AzureBlobPictureModel> GetBlobPictureModelAsync(
            IMobileServiceSyncTable<ProjectPictureTableModel> picturesTable,
            string filePath,
            string projectDataNr,
            string projectDataId)
        {
            var fileName = Path.GetFileName(filePath);
            // Take(1) keeps the existence check to at most one row, since only whether any row
            // matched is recorded.
            var pictureExistsInMemoryStorage = (await picturesTable.Where(
                p => p.ProjectDataNr == projectDataNr && p.ProjectDataId == projectDataId && p.FileName == fileName)
                .Take(1).ToListAsync()).Count > 0;

            return new AzureBlobPictureModel(
                projectDataNr,
                projectDataId,
                filePath,
                pictureExistsInMemoryStorage);
        }

        /// <summary>
        /// Table-only pictures are always marked as present in the table, and their local path is
        /// built from Nr, Id and file name in the photos directory.
        /// </summary>
        private async Task<AzureBlobPictureModel> GetBlobPictureModelAsync(ProjectPictureTableModel model)
        {
            var filePath = await _fileStorageAdapter.GetLocalFilePathAsync(
                LocalStorageDirectory.Photos,
                model.ProjectDataNr,
                model.ProjectDataId,
                model.FileName);

            return new AzureBlobPictureModel(model.ProjectDataNr, model.ProjectDataId, filePath, true);
        }

        #endregion
    }
}
