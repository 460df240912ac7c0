/*
 * Routing effect with no values; its id alone picks the platform effect.
 */
using Xamarin.Forms;

namespace BrineVio.Core.Views.Effects
{
    public class TransparentSelectableEffect : RoutingEffect
    {
        public TransparentSelectableEffect() : base("BrineVio.TransparentSelectableEffect")
        {
        }
    }
}
