/*
 * Routing effect with no values, resolved to a platform effect by id.
 */
using Xamarin.Forms;

namespace BrineVio.Core.Views.Effects
{
    public class NoBordersEffect : RoutingEffect
    {
        public NoBordersEffect() : base("BrineVio.NoBordersEffect")
        {
        }
    }
}
