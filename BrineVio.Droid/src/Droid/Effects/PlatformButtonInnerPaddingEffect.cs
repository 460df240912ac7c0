/*
 * Registers an Android effect in the "BrineVio" group that, once attached, copies the InnerPadding
 * of the element's ButtonInnerPaddingEffect onto the native control's padding.
 */
[assembly: Xamarin.Forms.ResolutionGroupName("BrineVio")]
[assembly: Xamarin.Forms.ExportEffect(typeof(BrineVio.Droid.Effects.PlatformButtonInnerPaddingEffect), "ButtonInnerPaddingEffect")]

namespace BrineVio.Droid.Effects
{
    using System.Linq;
    using MvvmCross;
    using BrineVio.Core.Views.Effects;
    using Xamarin.Forms.Platform.Android;

    [Preserve(AllMembers = true)]
    public class PlatformButtonInnerPaddingEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            var effect = (ButtonInnerPaddingEffect)Element.Effects.FirstOrDefault(e => e is ButtonInnerPaddingEffect);

            if (effect == null)
            {
                return;
            }

            // Each side is cut to an int, so 8.7 becomes 8. OnDetached does nothing, so the
            // padding stays as set.
            Control.SetPadding((int)effect.InnerPadding.Left, (int)effect.InnerPadding.Top,
                (int)effect.InnerPadding.Right, (int)effect.InnerPadding.Bottom);
        }

        protected override void OnDetached()
        {
        }
    }
}
