/*
 * Saves a signature JPEG for a document id, opened through a callback, and deletes all signatures.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace BrineVio.Core.Services.Signature
{
    public interface ISignatureService
    {
        Task<string> SaveAsync(string documentId, Func<Task<Stream>> singatureJpegProvider);

        Task DeleteAllAsync();
    }
}
