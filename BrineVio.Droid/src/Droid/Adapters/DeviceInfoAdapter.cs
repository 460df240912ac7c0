/*
 * Reports screen size, system-bar sizes, orientation, device and OS details for the current
 * activity, with sizes in density-independent units. CalculateScreenSize computes width, height,
 * status bar height and the density scale once and caches them in nullable fields. Each size
 * property calls it first, so the first read fills the cache and later reads reuse it even if the
 * window changes. Newer API levels measure through CurrentWindowMetrics and system-bar insets, and
 * older ones through Display metrics.
 */
using System;
using Android.App;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using BrineVio.Core.Adapters;
using BrineVio.Core.Models.Device;
using BrineVio.Droid.Helpers;

namespace BrineVio.Droid.Adapters
{
    [MvvmCross.Preserve(AllMembers = true)]
    public class DeviceInfoAdapter : IDeviceInfoAdapter
    {
        /// <summary>
        /// Cached values, where null means not yet computed; all four are filled together.
        /// </summary>
        private int? _widthInDpi;
        private int? _heightInDpi;
        private int? _statusBarHeightInDpi;
        private float? _scale;

        private Activity Activity => Xamarin.Essentials.Platform.CurrentActivity;

        private IWindowManager WindowManager => Activity.GetSystemService(Android.Content.Context.WindowService).JavaCast<IWindowManager>();

        private Resources Resources => Activity.Resources;

        /// <summary>
        /// Large and extra-large screen layouts count as tablets.
        /// </summary>
        private bool IsTablet => (Resources.Configuration.ScreenLayout & ScreenLayout.SizeMask) >= ScreenLayout.SizeLarge;

        private bool IsSmartphone => !IsTablet;

        private bool IsJellyBeanMr1 => Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr1;

        private void CalculateScreenSize()
        {
            // Recomputes only when any cached value is missing.
            if (!_widthInDpi.HasValue || !_heightInDpi.HasValue || !_statusBarHeightInDpi.HasValue || !_scale.HasValue)
            {
                var wm = WindowManager;
                var display = wm.DefaultDisplay;

                _scale = Resources.DisplayMetrics.Density;

                if (ApiHelper.HasWindowMetricsApi)
                {
                    var metrics = wm.CurrentWindowMetrics;
                    var insets = metrics.WindowInsets.GetInsetsIgnoringVisibility(WindowInsets.Type.SystemBars());
                    // Left, right and bottom system-bar insets are removed but the top is not, so
                    // the height still includes the status bar.
                    var widthInPix = metrics.Bounds.Width() - insets.Left - insets.Right;
                    var heightInPix = metrics.Bounds.Height() - insets.Bottom;
                    // Pixels are divided by density and truncated: 1080 px at density 2.75 gives
                    // 392 dp.
                    _widthInDpi = (int)(widthInPix / _scale);
                    _heightInDpi = (int)(heightInPix / _scale);
                }
                else
                {
                    var metrics = new DisplayMetrics();
                    display.GetMetrics(metrics);
                    var widthInPix = metrics.WidthPixels;
                    var heightInPix = metrics.HeightPixels;
                    _widthInDpi = (int)(widthInPix / _scale);
                    _heightInDpi = (int)(heightInPix / _scale);
                }

                // Looks up the system status_bar_height dimension, whose pixel size is converted
                // with the same scale.
                var resourceId = Resources.GetIdentifier("status_bar_height", "dimen", "android");
                var statusBarHeight = Resources.GetDimensionPixelSize(resourceId);
                _statusBarHeightInDpi = (int)(statusBarHeight / _scale);
            }
        }

        public float ScreenHeightInPoints
        {
            get
            {
                CalculateScreenSize();
                return _heightInDpi.Value;
            }
        }

        public float ScreenWidthInPoints
        {
            get
            {
                CalculateScreenSize();
                return _widthInDpi.Value;
            }
        }

        public float StatusBarHeightInPoints
        {
            get
            {
                CalculateScreenSize();
                return _statusBarHeightInDpi.Value;
            }
        }

        public float SoftButtonsBarHeightInPoints
        {
            get
            {
                CalculateScreenSize();
                // Before API 17 the real display size cannot be queried, so 0 is reported.
                if (!IsJellyBeanMr1)
                {
                    return 0;
                }
                var wm = WindowManager;
                var display = wm.DefaultDisplay;
                if (ApiHelper.HasWindowMetricsApi)
                {
                    var metrics = wm.CurrentWindowMetrics;
                    var insets = metrics.WindowInsets.GetInsetsIgnoringVisibility(WindowInsets.Type.SystemBars());
                    // The bottom system-bar inset in dp; 132 px at density 2.75 gives 48.
                    return insets.Bottom / _scale.Value;
                }
                var realSize = new Point();
                display.GetRealSize(realSize);
                var metrics2 = new DisplayMetrics();
                wm.DefaultDisplay.GetMetrics(metrics2);
                // The real screen height minus the app-usable height is the bar size: 2400 − 2274
                // = 126 px, and 126 / 2.625 = 48 dp.
                return (realSize.Y - metrics2.HeightPixels) / _scale.Value;
            }
        }

        public float SoftButtonsBarWidthInPoints
        {
            get
            {
                CalculateScreenSize();
                if (!IsJellyBeanMr1)
                {
                    return 0;
                }
                var wm = WindowManager;
                var display = wm.DefaultDisplay;
                if (ApiHelper.HasWindowMetricsApi)
                {
                    var metrics = wm.CurrentWindowMetrics;
                    var insets = metrics.WindowInsets.GetInsetsIgnoringVisibility(WindowInsets.Type.SystemBars());
                    // Takes the larger side inset, so a side navigation bar is measured on
                    // whichever side it sits.
                    return Math.Max(insets.Left, insets.Right) / _scale.Value;
                }
                var realSize = new Point();
                display.GetRealSize(realSize);
                var metrics2 = new DisplayMetrics();
                wm.DefaultDisplay.GetMetrics(metrics2);
                return (realSize.X - metrics2.WidthPixels) / _scale.Value;
            }
        }

        public DeviceOrientation Orientation
        {
            get
            {
                var orientation = Resources.Configuration.Orientation;
                // Only Landscape maps to Landscape; every other configuration value, undefined
                // included, reports Portrait.
                switch (orientation)
                {
                    case Android.Content.Res.Orientation.Landscape:
                        return DeviceOrientation.Landscape;

                    default:
                        return DeviceOrientation.Portrait;
                }
            }
        }

        public DeviceInfo DeviceInfo => new DeviceInfo(Build.Manufacturer, Build.Model, Build.Device);

        /// <summary>
        /// The OS version carries the SDK level as its major number, so API 33 gives 33.0.
        /// </summary>
        public OSInfo OSInfo => new OSInfo(OSType.Android, Build.VERSION.Release, new Version((int)Build.VERSION.SdkInt, 0));

        /// <summary>
        /// Always null on this platform.
        /// </summary>
        public Thickness<float>? SafeAreaInsets => null;

        /// <summary>
        /// The default Java locale's string form, such as en_US.
        /// </summary>
        public string DeviceLanguage => Java.Util.Locale.Default.ToString();
    }
}
