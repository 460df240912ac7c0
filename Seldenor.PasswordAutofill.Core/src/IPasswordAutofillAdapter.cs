namespace Seldenor.PasswordAutofill.Core
{
    /// <summary>
    /// The platform's password autofill service.
    /// </summary>
    public interface IPasswordAutofillAdapter
    {
        /// <summary>
        /// Tells the service that the fields marked with TextContentTypeEffect were submitted, so
        /// it can offer to save the credentials.
        /// </summary>
        void Commit();
    }
}
