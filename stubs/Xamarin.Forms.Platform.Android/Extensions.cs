// Stand-in for Xamarin.Forms' Android helpers (not usable here): colour and unit conversions, PlatformEffect
// over Android views, and the handler that turns a Forms file image into an Android bitmap.
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Views;
using AColor = Android.Graphics.Color;
using AView = Android.Views.View;

namespace Xamarin.Forms.Platform.Android
{
    public static class ColorExtensions
    {
        public static AColor ToAndroid(this Color self)
        {
            return new AColor((byte)(byte.MaxValue * self.R), (byte)(byte.MaxValue * self.G), (byte)(byte.MaxValue * self.B), (byte)(byte.MaxValue * self.A));
        }

        public static AColor ToAndroid(this Color self, Color defaultColor) => self.IsDefault ? defaultColor.ToAndroid() : self.ToAndroid();
    }

    public static class ContextExtensions
    {
        static float Density(Context context)
        {
            float density = context?.Resources?.DisplayMetrics?.Density ?? 0;
            return density > 0 ? density : Forms.Density;
        }

        /// <summary>Pixels to device-independent units.</summary>
        public static double FromPixels(this Context self, double pixels) => pixels / Density(self);

        /// <summary>Device-independent units to pixels.</summary>
        public static float ToPixels(this Context self, double dp) => (float)Math.Round(dp * Density(self));
    }

    static class ViewExtensions
    {
        public static void RemoveFromParent(this AView view) => (view.Parent as ViewGroup)?.RemoveView(view);
    }

    public abstract class PlatformEffect : PlatformEffect<ViewGroup, AView>
    {
    }

    public interface IImageSourceHandler : IRegisterable
    {
        Task<Bitmap> LoadImageAsync(ImageSource imagesource, Context context, CancellationToken cancelationToken = default(CancellationToken));
    }

    /// <summary>A file image: a path on the file system (the stand-in has no drawable resources).</summary>
    public sealed class FileImageSourceHandler : IImageSourceHandler
    {
        public Task<Bitmap> LoadImageAsync(ImageSource imagesource, Context context, CancellationToken cancelationToken = default(CancellationToken))
        {
            string file = (imagesource as FileImageSource)?.File;
            return Task.FromResult(string.IsNullOrEmpty(file) ? null : BitmapFactory.DecodeFile(file));
        }
    }
}
