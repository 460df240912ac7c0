/*
 * Routing effect that carries a Thickness to the platform effect registered under its id.
 */
using Xamarin.Forms;

namespace BrineVio.Core.Views.Effects
{
    public class ButtonInnerPaddingEffect : RoutingEffect
    {
        public Thickness InnerPadding { get; set; }

        public ButtonInnerPaddingEffect() : base("BrineVio.ButtonInnerPaddingEffect")
        {
        }
    }
}
