// Stand-in for Mono.Android's Android.Util (Android is not available here): display metrics of the stand-in screen,
// typed values, and the log (written to standard error). Only the members the code uses.
using System;
using Android.Runtime;

namespace Android.Util
{
    public interface IAttributeSet : IJavaObject
    {
    }

    [Register("android/util/DisplayMetrics", DoNotGenerateAcw = true)]
    public class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// Density and ScaledDensity start at 1 in this stub, unlike Android, where a new
        /// DisplayMetrics starts with every field at zero.
        /// </summary>
        public float Density { get; set; } = 1f;
        public float ScaledDensity { get; set; } = 1f;
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }

        public void SetTo(DisplayMetrics o)
        {
            Density = o.Density;
            ScaledDensity = o.ScaledDensity;
            WidthPixels = o.WidthPixels;
            HeightPixels = o.HeightPixels;
        }

        /// <summary>The metrics of the stand-in screen (env STANDIN_SCREEN).</summary>
        internal static DisplayMetrics FromScreen()
        {
            var screen = Android.Content.Res.ScreenSpec.Current;
            return new DisplayMetrics
            {
                Density = screen.Density,
                ScaledDensity = screen.Density,
                WidthPixels = (int)(screen.WidthDp * screen.Density),
                HeightPixels = (int)(screen.HeightDp * screen.Density),
            };
        }
    }

    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2,
    }

    [Register("android/util/TypedValue", DoNotGenerateAcw = true)]
    public class TypedValue : Java.Lang.Object
    {
        public int ResourceId { get; set; }

        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            switch (unit)
            {
                case ComplexUnitType.Px: return value;
                case ComplexUnitType.Dip: return value * metrics.Density;
                case ComplexUnitType.Sp: return value * metrics.ScaledDensity;
                default: return 0;
            }
        }
    }

    /// <summary>The Android log, written to standard error as "level/tag: message".</summary>
    public static class Log
    {
        static int Write(char level, string tag, string msg)
        {
            Console.Error.WriteLine(level + "/" + tag + ": " + msg);
            return 0;
        }

        /// <summary>
        /// Each level returns 0 in this stub, unlike Android, whose Log methods return the number
        /// of bytes written.
        /// </summary>
        public static int Debug(string tag, string msg) => Write('D', tag, msg);
        public static int Info(string tag, string msg) => Write('I', tag, msg);
        public static int Warn(string tag, string msg) => Write('W', tag, msg);
        public static int Error(string tag, string msg) => Write('E', tag, msg);
    }
}
