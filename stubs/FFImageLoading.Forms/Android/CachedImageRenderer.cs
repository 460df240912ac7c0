// Stand-in for FFImageLoading (not served here): the Android renderer of CachedImage. A file picture is read
// through the image cache and decoded into the ImageView's Bitmap (scaled down to the view's requested size when
// DownsampleToViewSize is set); other sources are loaded by the platform's image source handlers.
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using ARect = Android.Graphics.Rect;
using FFImageLoading.Cache;
using FFImageLoading.Forms;
using FFImageLoading.Forms.Platform;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CachedImage), typeof(CachedImageRenderer))]

namespace FFImageLoading.Forms.Platform
{
    public class CachedImageRenderer : ImageRenderer
    {
        public CachedImageRenderer(Context context) : base(context)
        {
        }

        /// <summary>
        /// Loads this assembly before Forms.Init looks for exported renderers; the renderer is always the same here,
        /// whatever the fast-renderer choice.
        /// </summary>
        public static void Init(bool? enableFastRenderer)
        {
        }

        CachedImage Image => (CachedImage)Element;

        protected override async Task<Bitmap> LoadBitmapAsync(ImageSource source)
        {
            Bitmap bitmap;
            if (source is FileImageSource fileSource)
            {
                var file = fileSource.File;
                if (string.IsNullOrEmpty(file))
                    return null;
                var bytes = await Task.Run(() => ImageCache.GetOrLoad(file, file));
                bitmap = BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length);
            }
            else
            {
                bitmap = await base.LoadBitmapAsync(source);
            }
            return bitmap != null && Image.DownsampleToViewSize ? Downsample(bitmap) : bitmap;
        }

        /// <summary>Scales the picture down (keeping its proportions) so that it still covers the requested size.</summary>
        Bitmap Downsample(Bitmap bitmap)
        {
            double width = Context.ToPixels(Image.WidthRequest > 0 ? Image.WidthRequest : Image.Width);
            double height = Context.ToPixels(Image.HeightRequest > 0 ? Image.HeightRequest : Image.Height);
            if (width <= 0 || height <= 0)
                return bitmap;

            double scale = Math.Max(width / bitmap.Width, height / bitmap.Height);
            if (scale >= 1)
                return bitmap;

            var scaled = Bitmap.CreateBitmap(Math.Max(1, (int)Math.Round(bitmap.Width * scale)), Math.Max(1, (int)Math.Round(bitmap.Height * scale)), Bitmap.Config.Argb8888);
            new Canvas(scaled).DrawBitmap(bitmap, new ARect(0, 0, bitmap.Width, bitmap.Height), new ARect(0, 0, scaled.Width, scaled.Height), null);
            return scaled;
        }
    }
}
