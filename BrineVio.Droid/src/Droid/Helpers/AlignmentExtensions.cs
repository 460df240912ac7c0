/*
 * Converts Xamarin.Forms text alignment into Android's TextAlignment and GravityFlags values. Each
 * method is a switch whose default branch covers Start.
 */
using Android.Views;
using MvvmCross;
using Xamarin.Forms;
using TextAlignment = Android.Views.TextAlignment;

namespace BrineVio.Droid.Helpers
{
    [Preserve(AllMembers = true)]
    public static class AlignmentExtensions
    {
        /// <summary>
        /// ViewStart and ViewEnd follow the view's resolved layout direction, so Start and End swap
        /// sides in right-to-left layouts.
        /// </summary>
        internal static TextAlignment ToTextAlignment(this Xamarin.Forms.TextAlignment alignment)
        {
            switch (alignment)
            {
                case Xamarin.Forms.TextAlignment.Center:
                    return TextAlignment.Center;
                case Xamarin.Forms.TextAlignment.End:
                    return TextAlignment.ViewEnd;
                default:
                    return TextAlignment.ViewStart;
            }
        }

        /// <summary>
        /// Start and End gravity are also relative to layout direction.
        /// </summary>
        internal static GravityFlags ToHorizontalGravityFlags(this Xamarin.Forms.TextAlignment alignment)
        {
            switch (alignment)
            {
                case Xamarin.Forms.TextAlignment.Center:
                    return GravityFlags.CenterHorizontal;
                case Xamarin.Forms.TextAlignment.End:
                    return GravityFlags.End;
                default:
                    return GravityFlags.Start;
            }
        }

        /// <summary>
        /// Here Start and End mean top and bottom. For example, End gives Bottom, and Center falls
        /// to the default CenterVertical.
        /// </summary>
        internal static GravityFlags ToVerticalGravityFlags(this Xamarin.Forms.TextAlignment alignment)
        {
            switch (alignment)
            {
                case Xamarin.Forms.TextAlignment.Start:
                    return GravityFlags.Top;
                case Xamarin.Forms.TextAlignment.End:
                    return GravityFlags.Bottom;
                default:
                    return GravityFlags.CenterVertical;
            }
        }
    }
}
