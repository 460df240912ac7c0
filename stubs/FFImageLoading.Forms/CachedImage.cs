// Stand-in for FFImageLoading (not served here): a Forms image view whose pictures are read through the image
// cache. Only the members the code uses.
using System.Threading.Tasks;
using FFImageLoading.Cache;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public static readonly BindableProperty DownsampleToViewSizeProperty =
            BindableProperty.Create(nameof(DownsampleToViewSize), typeof(bool), typeof(CachedImage), false);

        /// <summary>Decode the picture at the size the view is given rather than at full size.</summary>
        public bool DownsampleToViewSize
        {
            get => (bool)GetValue(DownsampleToViewSizeProperty);
            set => SetValue(DownsampleToViewSizeProperty, value);
        }

        /// <summary>
        /// Drops the cached picture for a key (a file path), so the next load reads the file again.
        /// With removeSimilar, every entry whose key starts with it goes too (the same file at other sizes).
        /// </summary>
        public static Task InvalidateCache(string key, CacheType cacheType, bool removeSimilar = false)
        {
            if (key != null && cacheType != CacheType.Disk)
                ImageCache.Remove(key, removeSimilar);
            return Task.CompletedTask;
        }
    }
}
