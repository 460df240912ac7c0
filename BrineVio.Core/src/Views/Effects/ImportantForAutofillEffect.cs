/*
 * Routing effect that passes an ImportantForAutofill value to the platform effect registered under
 * its id string.
 */
using Xamarin.Forms;

namespace BrineVio.Core.Views.Effects
{
    public class ImportantForAutofillEffect : RoutingEffect
    {
        public ImportantForAutofill Value { get; set; }

        public ImportantForAutofillEffect() : base("BrineVio.ImportantForAutofillEffect")
        {
        }
    }
}
