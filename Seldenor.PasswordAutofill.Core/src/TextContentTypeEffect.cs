using Xamarin.Forms;

namespace Seldenor.PasswordAutofill.Core
{
    /// <summary>
    /// What an entry holds, for the autofill service.
    /// </summary>
    public enum TextContentType
    {
        Username,
        Password
    }

    /// <summary>
    /// Marks an entry as the user name or the password field of a login form.
    /// </summary>
    public class TextContentTypeEffect : RoutingEffect
    {
        public TextContentType Type { get; set; }

        /// <summary>
        /// Resolved by this name, so the platform effect must be exported under it.
        /// </summary>
        public TextContentTypeEffect() : base("BrineVio.TextContentTypeEffect")
        {
        }
    }
}
