/*
 * Maps storage locations to file system paths under one root directory: each LocalStorageDirectory
 * value becomes a fixed folder name, and optional path elements are appended after it. The root is
 * the documents folder, created if needed, or a path passed to the constructor. Path lookups for a
 * directory create the parent folder on demand, listing methods return empty arrays for missing
 * folders, and deletes skip targets that do not exist. All methods do their work synchronously and
 * return already completed tasks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace BrineVio.Core.Adapters
{
    public class LocalFileStorageAdapter : ILocalFileStorageAdapter
    {
        /// <summary>
        /// Base of every path built here; fixed at construction and never changed afterwards.
        /// </summary>
        private string RootDirectory { get; }

        public LocalFileStorageAdapter()
        {
            // SpecialFolderOption.Create makes sure the documents folder exists before it becomes
            // the root.
            RootDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.Create);
        }

        public LocalFileStorageAdapter(string rootDirectory)
        {
            RootDirectory = rootDirectory;
        }

        /// <summary>
        /// Joins root, mapped folder name and each non-null path element. Nulls are dropped because
        /// Path.Combine throws on a null argument. Example: Photos with {"a", null, "b.jpg"} gives
        /// root/Photos/a/b.jpg.
        /// </summary>
        private string CombinePath(LocalStorageDirectory directory, string[] pathElements)
        {
            // Passing an explicit null to the params argument arrives here as a null array, not an
            // empty one, so only root and folder are joined.
            if (pathElements is null)
            {
                return Path.Combine(RootDirectory, GetDirectoryName(directory));
            }

            var paths = new List<string>(2 + pathElements.Length);
            paths.Add(RootDirectory);
            paths.Add(GetDirectoryName(directory));
            paths.AddRange(pathElements.Where(pe => pe != null));
            string combinedPath = Path.Combine(paths.ToArray());
            return combinedPath;
        }

        public Task<string> GetLocalFilePathAsync(string fileName)
        {
            // Joins the name straight onto the root with no subfolder and creates no directories.
            return Task.FromResult(Path.Combine(RootDirectory, fileName));
        }

        public Task<string> GetLocalFilePathAsync(LocalStorageDirectory directory, params string[] pathElements)
        {
            var combinedPath = CombinePath(directory, pathElements);
            // Only the parent of the combined path is created, so the last element is treated as a
            // file name; a final element meant as a folder is not created itself.
            var parent = Directory.GetParent(combinedPath);
            if (!parent.Exists)
            {
                parent.Create();
            }

            return Task.FromResult(combinedPath);
        }

        public Task<FileInfo[]> GetFilesAsync(LocalStorageDirectory directory, params string[] pathElements)
        {
            var dirInfo = new DirectoryInfo(CombinePath(directory, pathElements));
            // A missing folder yields an empty array instead of an exception.
            if (!dirInfo.Exists)
            {
                return Task.FromResult(new FileInfo[0]);
            }

            // Lists only the top level of the folder; subfolders are not searched.
            var fileInfos = dirInfo.GetFiles();
            return Task.FromResult(fileInfos);
        }

        public Task<DirectoryInfo[]> GetDirectoriesAsync(LocalStorageDirectory directory, params string[] pathElements)
        {
            var dirInfo = new DirectoryInfo(CombinePath(directory, pathElements));
            // A missing folder yields an empty array instead of an exception.
            if (!dirInfo.Exists)
            {
                return Task.FromResult(new DirectoryInfo[0]);
            }

            var dirInfos = dirInfo.GetDirectories();
            return Task.FromResult(dirInfos);
        }

        public Task DeleteAsync(string filePath)
        {
            // A missing file is ignored, so deleting the same path twice does nothing the second
            // time.
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            return Task.CompletedTask;
        }

        public Task DeleteAsync(LocalStorageDirectory directory)
        {
            // Removes the whole mapped folder and everything inside it recursively; there are no
            // path elements to narrow it.
            var dirPath = Path.Combine(RootDirectory, GetDirectoryName(directory));
            if (!Directory.Exists(dirPath))
            {
                return Task.CompletedTask;
            }

            Directory.Delete(dirPath, true);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Maps each enum value to its folder name; AudioRecords is stored under "WavAudio", not
        /// its enum name. Any other value, such as an integer cast outside the enum, throws
        /// ArgumentException.
        /// </summary>
        public string GetDirectoryName(LocalStorageDirectory directory)
        {
            switch (directory)
            {
                case LocalStorageDirectory.PDFs:
                    return "PDFs";
                case LocalStorageDirectory.Signatures:
                    return "Signatures";
                case LocalStorageDirectory.Photos:
                    return "Photos";
                case LocalStorageDirectory.AudioRecords:
                    return "WavAudio";
                default:
                    throw new ArgumentException(string.Format("Directory \"{0}\" is not supported", directory));
            }
        }
    }
}
