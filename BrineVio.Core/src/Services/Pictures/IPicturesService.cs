/*
 * Manages pictures attached to measurement data, grouped first by a project-data number and then
 * by an id. Most lookups come in two overloads, one for the number alone and one narrowed by the
 * id too.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

using BrineVio.Core.Models.Azure;

namespace BrineVio.Core.Services.Pictures
{
    public interface IPicturesService
    {
        /// <summary>
        /// The picture's content comes from a function that opens a stream, so the caller never
        /// passes an already-open stream in.
        /// </summary>
        Task<AzureBlobPictureModel> AddPictureToMeasurementDataAsync(string projectDataNr, string projectDataId, string fullName, Func<Task<Stream>> openReadFunc, bool deleteOriginal);

        Task<string[]> GetProjectDataNrsAsync();

        Task<string[]> GetProjectDataIdsAsync(string projectDataNr);

        Task<string[]> GetLocalFilesAsync(string projectDataNr);
        Task<string[]> GetLocalFilesAsync(string projectDataNr, string projectDataId);

        Task<AzureSyncResult> DeleteAsync(AzureBlobPictureModel model);

        Task<bool> HasImages(string projectDataNr, string projectDataId);
        Task<bool> HasImages(string projectDataNr);

        Task<IList<AzureBlobPictureModel>> GetImagesAsync(string projectDataNr, string projectDataId);
        Task<IList<AzureBlobPictureModel>> GetImagesAsync(string projectDataNr);
    }
}
