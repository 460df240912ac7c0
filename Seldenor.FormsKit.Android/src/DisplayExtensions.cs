using Android.Content;

namespace Seldenor.FormsKit.Android
{
    public static class DisplayExtensions
    {
        /// <summary>
        /// Pixels to density-independent pixels (the units Forms sizes are given in) on the
        /// context's display.
        /// </summary>
        public static double PxToDp(this int px, Context context)
        {
            return px / context.Resources.DisplayMetrics.Density;
        }
    }
}
