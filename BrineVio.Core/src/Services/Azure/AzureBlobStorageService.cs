using System;
using System.Threading;
using System.Threading.Tasks;
using Azure.Core.Pipeline;
using Azure.Storage;
using Azure.Storage.Blobs;
using Microsoft.Extensions.Logging;
using BrineVio.Core.Adapters;
using BrineVio.Core.Models.Azure;
using static BrineVio.Core.AResources.Constants.Constants;

namespace BrineVio.Core.Services.Azure
{
    /// <summary>
    /// Keeps the picture files in one blob container, each under its bare file name (BlobName).
    /// Requests go through the platform HTTP handler like the rest of the app.
    /// </summary>
    public sealed class AzureBlobStorageService : IAzureBlobStorageService
    {
        #region Fields

        private readonly ILogger<AzureBlobStorageService> _log;
        private readonly INativeHttpAdapter _httpAdapter;

        private readonly SemaphoreSlim _containerLock = new SemaphoreSlim(1, 1);
        private readonly Uri _containerUri = new Uri(AzureBlobServiceUrl.TrimEnd('/') + "/" + AzurePicturesContainerName);
        private readonly StorageSharedKeyCredential _credential = new StorageSharedKeyCredential(AzureBlobAccountName, AzureBlobAccountKey);

        private BlobClientOptions _options;
        private bool _isContainerChecked;

        #endregion Fields

        #region Constructor

        public AzureBlobStorageService(ILogger<AzureBlobStorageService> log, INativeHttpAdapter httpAdapter)
        {
            _log = log;
            _httpAdapter = httpAdapter;
        }

        #endregion Constructor

        #region IAzureBlobStorageService

        /// <summary>
        /// Replaces a blob of the same name. Failures are thrown to the caller.
        /// </summary>
        public async Task UploadFileAsync(AzureBlobPictureModel model)
        {
            if (model == null) throw new ArgumentNullException(nameof(model));

            var blob = await GetBlobClientAsync(model.BlobName);
            await blob.UploadAsync(model.FilePath, overwrite: true);
        }

        /// <summary>
        /// True when the blob is gone afterwards, also when it was never there. False when the
        /// storage could not be reached or refused.
        /// </summary>
        public async Task<bool> DeleteFileAsync(AzureBlobPictureModel model)
        {
            if (model == null) throw new ArgumentNullException(nameof(model));

            try
            {
                var blob = await GetBlobClientAsync(model.BlobName);
                await blob.DeleteIfExistsAsync();
                return true;
            }
            catch (Exception ex)
            {
                _log.LogError(ex, "Cannot delete the blob {0}", model.BlobName);
                return false;
            }
        }

        #endregion IAzureBlobStorageService

        #region Private members

        /// <summary>
        /// The clients are built from full addresses (service URL, container, blob name), so the
        /// account may sit in the path as well as in the host name. The container is created on
        /// first use when the account does not have it yet.
        /// </summary>
        private async Task<BlobClient> GetBlobClientAsync(string blobName)
        {
            await _containerLock.WaitAsync();
            try
            {
                if (_options == null)
                {
                    var options = new BlobClientOptions
                    {
                        Transport = new HttpClientTransport(_httpAdapter.HttpMessageHandler)
                    };
                    options.Retry.NetworkTimeout = _httpAdapter.ServerTimeout;
                    _options = options;
                }

                if (!_isContainerChecked)
                {
                    await new BlobContainerClient(_containerUri, _credential, _options).CreateIfNotExistsAsync();
                    _isContainerChecked = true;
                }
            }
            finally
            {
                _containerLock.Release();
            }

            return new BlobClient(new Uri(_containerUri + "/" + Uri.EscapeDataString(blobName)), _credential, _options);
        }

        #endregion Private members
    }
}
