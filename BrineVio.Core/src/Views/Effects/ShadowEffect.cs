using Xamarin.Forms;

namespace BrineVio.Core.Views.Effects
{
    public class ShadowEffect : RoutingEffect
    {
        public Color Color { get; set; }

        public float Radius { get; set; }

        /// <summary>
        /// Only carries the shadow's colour and radius; the platform effect registered under this
        /// name draws it.
        /// </summary>
        public ShadowEffect() : base("BrineVio.ShadowEffect")
        {
        }
    }
}
