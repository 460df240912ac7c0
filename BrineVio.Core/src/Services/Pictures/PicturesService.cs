/*
 * Keeps pictures on the device under the Photos directory, one folder per project data number with
 * optional subfolders per project data id, and matches them against a pictures table and blob
 * storage. New pictures are copied in under fresh GUID names and start as not uploaded. Listing
 * methods return folder names or file paths with the newest first. Building picture models asks
 * the pictures table whether each file has a row, and that decides its uploaded flag. Deleting an
 * uploaded picture removes the blob and the table row before the local file, and deleting a
 * local-only picture touches just the file.
 */
using Microsoft.Extensions.Logging;
using BrineVio.Core.Adapters;
using BrineVio.Core.Helpers;
using BrineVio.Core.Localization;
using BrineVio.Core.Models.Azure;
using BrineVio.Core.Services.Azure;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials.Interfaces;

namespace BrineVio.Core.Services.Pictures
{
    public class PicturesService : IPicturesService
    {
        private readonly ILogger<PicturesService> _logger;

        private readonly IAzureEasyTablesService _azureTablesService;
        private readonly IAzureBlobStorageService _blobStorageService;
        private readonly ILocalFileStorageAdapter _fileStorageAdapter;
        private readonly IConnectivity _connectivity;

        private readonly LocalizedResources _resources;

        public PicturesService(IAzureEasyTablesService azureTablesService, IAzureBlobStorageService blobStorageService,
            ILocalFileStorageAdapter fileStorageAdapter, IConnectivity connectivity, ILocaleAdapter localeAdapter,
            ILogger<PicturesService> logger)
        {
            _azureTablesService = azureTablesService;
            _blobStorageService = blobStorageService;
            _fileStorageAdapter = fileStorageAdapter;
            _logger = logger;

            _connectivity = connectivity;

            _resources = new LocalizedResources(localeAdapter);
        }

        /// <summary>
        /// Matches by file name only, so ".DS_Store" is skipped in any folder.
        /// </summary>
        private bool ShouldIgnoreFile(string fullPath)
        {
            var fileName = Path.GetFileName(fullPath);
            return fileName == ".DS_Store";
        }

        /// <summary>
        /// Without a number it lists the top-level Photos folders. With a number it lists that
        /// folder's subfolders. Only names are returned, newest creation time first.
        /// </summary>
        private async Task<string[]> GetDirectoryNamesAsync(string projectDataNr = null)
        {
            var dirInfoList = projectDataNr == null
                ? await _fileStorageAdapter.GetDirectoriesAsync(LocalStorageDirectory.Photos)
                : await _fileStorageAdapter.GetDirectoriesAsync(LocalStorageDirectory.Photos, projectDataNr);

            return dirInfoList
                .OrderByDescending(dir => dir.CreationTime)
                .Select(dir => dir.Name)
                .ToArray();
        }

        /// <summary>
        /// A null projectDataId is passed to the adapter as is. This is how files for a number
        /// alone are listed.
        /// </summary>
        private async Task<string[]> GetFilesPathsAsync(string projectDataNr, string projectDataId = null)
        {
            var filesList = await _fileStorageAdapter.GetFilesAsync(LocalStorageDirectory.Photos, projectDataNr, projectDataId);

            return filesList
                .OrderByDescending(img => img.CreationTime)
                .Select(img => img.FullName)
                .Where(fp => !ShouldIgnoreFile(fp))
                .ToArray();
        }

        /// <summary>
        /// The stream from openReadFunc is copied into a new local file, and the model returned has
        /// isUploaded false. On any failure the error is logged, null is returned and the source
        /// file is kept.
        /// </summary>
        public Task<AzureBlobPictureModel> AddPictureToMeasurementDataAsync(string projectDataNr, string projectDataId, string fullName, 
            Func<Task<Stream>> openReadFunc, bool deleteOriginal)
        {
            return Task.Run(async () => 
            {
                // "IMG_1.jpg" becomes "<guid>.jpg", keeping the extension, so pictures can't
                // overwrite each other. FileMode.CreateNew would throw if the path already
                // existed.
                var newName = Guid.NewGuid().ToString() + Path.GetExtension(fullName);

                var newPath = await _fileStorageAdapter.GetLocalFilePathAsync(LocalStorageDirectory.Photos, projectDataNr, projectDataId, newName);

                try
                {
                    // Both streams are disposed when the using block exits, so the input stream is
                    // closed before the finally block may delete fullName.
                    using (var input = await openReadFunc())
                    using (Stream fileStream = new FileStream(newPath, FileMode.CreateNew))
                    {
                        await input.CopyToAsync(fileStream);

                        return new AzureBlobPictureModel(projectDataNr, projectDataId, newPath, isUploaded: false);
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Cannot save a picture to local storage");
                    // Callers get null, not an exception, when the copy fails, and the source file
                    // is kept.
                    deleteOriginal = false;
                    return null;
                }
                finally
                {
                    // The catch clears deleteOriginal, so the source file is deleted only after a
                    // successful copy.
                    try
                    {
                        if (deleteOriginal)
                        {
                            // A failed delete is only logged. The returned model is unchanged.
                            File.Delete(fullName);
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(ex, "Failed to delete the original image file");
                    }
                }
            });
        }

        public Task<string[]> GetProjectDataNrsAsync()
        {
            return Task.Run(() => GetDirectoryNamesAsync());
        }

        public Task<string[]> GetProjectDataIdsAsync(string projectDataNr)
        {
            return Task.Run(() => GetDirectoryNamesAsync(projectDataNr));
        }

        public Task<string[]> GetLocalFilesAsync(string projectDataNr)
        {
            return Task.Run(() => GetFilesPathsAsync(projectDataNr));
        }

        public Task<string[]> GetLocalFilesAsync(string projectDataNr, string projectDataId)
        {
            return Task.Run(() => GetFilesPathsAsync(projectDataNr, projectDataId));
        }

        /// <summary>
        /// Uploaded pictures need a connection. If the blob delete fails, the call returns a
        /// failure and the table row and local file stay. Exceptions become a failed result with
        /// the exception message.
        /// </summary>
        public Task<AzureSyncResult> DeleteAsync(AzureBlobPictureModel model)
        {
            // Finds the first table row matching number, id and file name, and deletes it. A
            // missing row is not an error.
            async Task setDeletedLocallyAsync()
            {
                var picturesTable = await _azureTablesService.GetTableAsync<ProjectPictureTableModel>();

                var pictureTableModel = (await picturesTable
                    .Where(pic =>
                        pic.ProjectDataNr == model.ProjectDataNr &&
                        pic.ProjectDataId == model.ProjectDataId &&
                        pic.FileName == model.FileName)
                    .Take(1)
                    .ToListAsync())
                    .FirstOrDefault();

                if (pictureTableModel != null)
                {
                    await picturesTable.DeleteAsync(pictureTableModel);
                }
            }

            return Task.Run(async () =>
            {
                // This check sits outside the try, so a null model faults the returned task
                // instead of giving a failed result.
                if (model == null)
                {
                    throw new ArgumentNullException(nameof(model));
                }

                try
                {
                    if (model.IsUploaded)
                    {
                        if (!_connectivity.IsConnected())
                        {
                            return AzureSyncResult.Failed(_resources[LocalizedResourceKey.AzureSyncServiceOffline]);
                        }

                        var success = await _blobStorageService.DeleteFileAsync(model);
                        if (!success)
                        {
                            return AzureSyncResult.Failed(_resources[LocalizedResourceKey.AzureSyncServiceCannotDeleteImageUnknown]);
                        }

                        // The table row is removed only after the blob delete succeeded.
                        await _azureTablesService.InvokeOperationAsync(setDeletedLocallyAsync);
                    }

                    // File.Delete does not throw when the file is already gone, so a repeated
                    // delete still succeeds.
                    File.Delete(model.FilePath);
                    return AzureSyncResult.Success;
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Error while deleting the image");
                    return AzureSyncResult.Failed(ex.Message);
                }
            });
        }

        /// <summary>
        /// Only local files count, with .DS_Store excluded. The table and blob storage are not
        /// consulted.
        /// </summary>
        public async Task<bool> HasImages(string projectDataNr, string projectDataId)
        {
            return (await GetLocalFilesAsync(projectDataNr, projectDataId)).Any();
        }

        public async Task<bool> HasImages(string projectDataNr)
        {
            return (await GetLocalFilesAsync(projectDataNr)).Any();
        }

        /// <summary>
        /// With no local files it returns an empty list without touching the table. Otherwise each
        /// file costs one table query to decide whether it is uploaded.
        /// </summary>
        public Task<IList<AzureBlobPictureModel>> GetImagesAsync(string projectDataNr, string projectDataId)
        {
            return Task.Run<IList<AzureBlobPictureModel>>(async () =>
            {
                var filePaths = (await GetLocalFilesAsync(projectDataNr, projectDataId)).ToList();
                if (!filePaths.Any())
                {
                    return new List<AzureBlobPictureModel>(0);
                }

                var rvalue = new List<AzureBlobPictureModel>(filePaths.Count());

                await _azureTablesService.InvokeOperationAsync(async () => 
                {
                    var picturesTable = await _azureTablesService.GetTableAsync<ProjectPictureTableModel>();

                    foreach (var filePath in filePaths)
                    {
                        var fileName = Path.GetFileName(filePath);
                        // Take(1) limits the lookup to one row, because only whether any row
                        // exists matters.
                        var isUploaded = (await picturesTable
                            .Where(p => p.ProjectDataNr == projectDataNr && p.ProjectDataId == projectDataId && p.FileName == fileName)
                            .Take(1)
                            .ToListAsync())
                            .Count > 0;

                        rvalue.Add(new AzureBlobPictureModel(projectDataNr, projectDataId, filePath, isUploaded));
                    }
                });

                return rvalue;
            });
        }

        /// <summary>
        /// Looks up the ids of all project data rows with this number. It then collects images
        /// filed under the number with a null id, followed by images for each id in query order.
        /// </summary>
        public Task<IList<AzureBlobPictureModel>> GetImagesAsync(string projectDataNr)
        {
            return Task.Run<IList<AzureBlobPictureModel>>(async () =>
            {
                var projectDataIdList = await _azureTablesService.InvokeOperationAsync(async () =>
                {
                    var dataTable = await _azureTablesService.GetTableAsync<ProjectDataTableModel>();

                    return await dataTable
                        .Where(pd => pd.Nr == projectDataNr)
                        .Select(pd => pd.Id)
                        .ToListAsync();
                });

                // A null id list gives an empty result, which skips even the null-id images.
                if (projectDataIdList == null)
                {
                    return new List<AzureBlobPictureModel>(0);
                }

                var rvalue = new List<AzureBlobPictureModel>();

                // Passing null lists files for the number without an id folder. The table lookup
                // then matches rows whose ProjectDataId is null.
                var rv = await GetImagesAsync(projectDataNr, null);
                rvalue.AddRange(rv);

                foreach (var id in projectDataIdList)
                {
                    rv = await GetImagesAsync(projectDataNr, id);
                    rvalue.AddRange(rv);
                }

                return rvalue;
            });
        }
    }
}
