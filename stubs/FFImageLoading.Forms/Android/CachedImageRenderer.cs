// Stand-in for FFImageLoading (not served here): the Android renderer of CachedImage. A file picture is read
// through the image cache and decoded into the ImageView's Bitmap (scaled down to the view's requested size when
// DownsampleToViewSize is set); other sources are loaded by the platform's image source handlers.
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using ARect = Android.Graphics.Rect;
using FFImageLoading.Cache;
using FFImageLoading.Forms;
using FFImageLoading.Forms.Platform;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CachedImage), typeof(CachedImageRenderer))]

namespace FFImageLoading.Forms.Platform
{
    public class CachedImageRenderer : ViewRenderer<CachedImage, ImageView>
    {
        ImageSource _loading;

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

        protected override void OnElementChanged(ElementChangedEventArgs<CachedImage> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement == null)
                return;

            if (Control == null)
                SetNativeControl(new ImageView(Context));

            UpdateAspect();
            UpdateSourceAsync();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (Control == null)
                return;

            if (e.PropertyName == Image.SourceProperty.PropertyName)
                UpdateSourceAsync();
            else if (e.PropertyName == Image.AspectProperty.PropertyName)
                UpdateAspect();
        }

        void UpdateAspect()
        {
            Control.SetScaleType(Element.Aspect == Aspect.Fill ? ImageView.ScaleType.FitXy
                : Element.Aspect == Aspect.AspectFill ? ImageView.ScaleType.CenterCrop : ImageView.ScaleType.FitCenter);
        }

        async void UpdateSourceAsync()
        {
            ImageSource source = Element.Source;
            _loading = source;
            var controller = (IImageController)Element;
            controller.SetIsLoading(true);
            Bitmap bitmap = null;
            try
            {
                bitmap = await LoadAsync(source);
                if (bitmap != null && Element.DownsampleToViewSize)
                    bitmap = Downsample(bitmap);
            }
            catch (Exception)
            {
                // A picture that cannot be read leaves the view empty.
            }

            if (Element == null || _loading != source)
                return;
            Control.SetImageBitmap(bitmap);
            controller.SetIsLoading(false);
            ((IVisualElementController)Element).NativeSizeChanged();
        }

        async Task<Bitmap> LoadAsync(ImageSource source)
        {
            if (source == null)
                return null;

            if (source is FileImageSource fileSource)
            {
                var file = fileSource.File;
                if (string.IsNullOrEmpty(file))
                    return null;
                var bytes = await Task.Run(() => ImageCache.GetOrLoad(file, file));
                return BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length);
            }

            var handler = Registrar.Registered.GetHandlerForObject<IImageSourceHandler>(source);
            return handler == null ? null : await handler.LoadImageAsync(source, Context);
        }

        /// <summary>Scales the picture down (keeping its proportions) so that it still covers the requested size.</summary>
        Bitmap Downsample(Bitmap bitmap)
        {
            double width = Context.ToPixels(Element.WidthRequest > 0 ? Element.WidthRequest : Element.Width);
            double height = Context.ToPixels(Element.HeightRequest > 0 ? Element.HeightRequest : Element.Height);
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
