/*
 * Stores signature images as local JPEG files named after a document id and deletes them all on
 * request, doing the file work on a background task.
 */
using BrineVio.Core.Adapters;
using System;
using System.IO;
using System.Threading.Tasks;

namespace BrineVio.Core.Services.Signature
{
    public class SignatureService : ISignatureService
    {
        private readonly ILocalFileStorageAdapter _fileStorageAdapter;

        public SignatureService(ILocalFileStorageAdapter fileStorageAdapter)
        {
            _fileStorageAdapter = fileStorageAdapter;
        }

        /// <summary>
        /// Writes to the signatures directory as {documentId}.jpg, and FileMode.Create replaces any
        /// earlier file for the same id. Both streams are disposed before the full path is
        /// returned.
        /// </summary>
        public Task<string> SaveAsync(string documentId, Func<Task<Stream>> singatureJpegProvider)
        {
            return Task.Run(async () =>
            {
                var fileName = await _fileStorageAdapter
                    .GetLocalFilePathAsync(LocalStorageDirectory.Signatures, $"{documentId}.jpg");

                using (var ms = await singatureJpegProvider())
                {
                    using (var fs = File.Open(fileName, FileMode.Create, FileAccess.Write))
                    {
                        ms.CopyTo(fs);
                    }
                }
                
                return fileName;
            });
        }

        public Task DeleteAllAsync()
        {
            // Deletes the whole signatures directory through the storage adapter.
            return Task.Run(() => _fileStorageAdapter.DeleteAsync(LocalStorageDirectory.Signatures));
        }
    }
}
