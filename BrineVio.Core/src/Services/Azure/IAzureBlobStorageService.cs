/*
 * Declares asynchronous upload and delete of a picture blob model; delete reports success as a
 * bool.
 */
using System.Threading.Tasks;
using BrineVio.Core.Models.Azure;

namespace BrineVio.Core.Services.Azure
{
    public interface IAzureBlobStorageService
    {
        Task UploadFileAsync(AzureBlobPictureModel model);

        Task<bool> DeleteFileAsync(AzureBlobPictureModel model);
    }
}
