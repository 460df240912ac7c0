using System.IO;
using System.Threading.Tasks;

namespace BrineVio.Core.Adapters
{
    /// <summary>
    /// Local file storage adapter. All paths are relative to the (platform specific) documents directory.
    /// Adapter implementations are responsible to create necessary subdirectories..
    /// </summary>
    public interface ILocalFileStorageAdapter
    {
        Task<string> GetLocalFilePathAsync(string fileName);

        /// <summary>
        /// Path elements are appended below the category folder. The default implementation ignores
        /// null elements.
        /// </summary>
        Task<string> GetLocalFilePathAsync(LocalStorageDirectory directory, params string[] pathElements);

        Task<FileInfo[]> GetFilesAsync(LocalStorageDirectory directory, params string[] pathElements);

        Task<DirectoryInfo[]> GetDirectoriesAsync(LocalStorageDirectory directory, params string[] pathElements);

        Task DeleteAsync(string filePath);

        Task DeleteAsync(LocalStorageDirectory directory);

        string GetDirectoryName(LocalStorageDirectory directory);
    }

    /// <summary>
    /// Each value needs a folder name in GetDirectoryName. A value without one throws there.
    /// </summary>
    public enum LocalStorageDirectory
    {
        PDFs,
        Signatures,
        Photos,
        AudioRecords
    }
}
