// Stand-in for Xamarin.Essentials (not usable here): the gallery is the folder named by STANDIN_GALLERY and the
// camera returns the image file named by STANDIN_CAMERA. As on the device, the app gets a copy in the app's
// cache folder (which it may delete), never the original.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials.Interfaces;

namespace Xamarin.Essentials.Implementation
{
    public class MediaPickerImplementation : IMediaPicker
    {
        static readonly string[] PhotoExtensions = { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".webp" };

        /// <summary>
        /// Lets the host show the gallery and take the user's pick (null = cancelled). Without a chooser,
        /// the first photo in name order is picked.
        /// </summary>
        public static Func<IReadOnlyList<string>, Task<string>> GalleryChooser { get; set; }

        static string CameraFile => Environment.GetEnvironmentVariable("STANDIN_CAMERA");

        public bool IsCaptureSupported => !string.IsNullOrEmpty(CameraFile) && File.Exists(CameraFile);

        public async Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null)
        {
            var folder = Environment.GetEnvironmentVariable("STANDIN_GALLERY");
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                return null;

            var photos = Directory.GetFiles(folder)
                .Where(f => PhotoExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()))
                .OrderBy(f => f, StringComparer.Ordinal)
                .ToList();
            var chooser = GalleryChooser;
            var picked = chooser != null ? await chooser(photos) : photos.FirstOrDefault();
            return picked == null ? null : CopyToCache(picked);
        }

        public Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null)
        {
            if (!IsCaptureSupported)
                throw new NotSupportedException("The stand-in device has no camera: STANDIN_CAMERA names no file.");
            return Task.FromResult(CopyToCache(CameraFile));
        }

        static FileResult CopyToCache(string source)
        {
            var copy = Path.Combine(StandInFolders.Cache, Guid.NewGuid().ToString("N") + Path.GetExtension(source));
            File.Copy(source, copy);
            return new FileResult(copy);
        }
    }
}
