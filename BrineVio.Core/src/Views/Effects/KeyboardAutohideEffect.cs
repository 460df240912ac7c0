/*
 * Routing effect with no values; attaching it only names a platform effect by id.
 */
using Xamarin.Forms;

namespace BrineVio.Core.Views.Effects
{
    public class KeyboardAutohideEffect : RoutingEffect
    {
        public KeyboardAutohideEffect() : base("BrineVio.KeyboardAutohideEffect")
        {
        }
    }
}
