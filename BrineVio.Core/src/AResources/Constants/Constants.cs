namespace BrineVio.Core.AResources.Constants
{
    /// <summary>
    /// Fixed layout sizes and the configuration of the outside services. The hosts and keys are
    /// placeholders to be replaced for a real deployment.
    /// </summary>
    public static class Constants
    {
        #region Layout

        /// <summary>
        /// Minimum height of a list row that acts as a menu button.
        /// </summary>
        public const double SideMenuButtonHeight = 44;

        #endregion // Layout

        #region Azure

        /// <summary>
        /// The Azure Mobile App that serves the tables (/tables/{name}).
        /// </summary>
        public const string AzureMobileAppUrl = "https://brinevio-tables.azurewebsites.net";

        /// <summary>
        /// Sent as the zumo-api-key header by AzureAuthHandler.
        /// </summary>
        public const string AzureMobileAppKey = "YOUR_AZURE_MOBILE_APP_KEY";

        /// <summary>
        /// File name of the local offline store of the synced tables.
        /// </summary>
        public const string AzureSyncStoreFileName = "brinevio-sync.db";

        /// <summary>
        /// The blob service with the account in the path, the way the storage emulator addresses
        /// it. The account and its key are the emulator's documented development account.
        /// </summary>
        public const string AzureBlobServiceUrl = "https://brinevio.blob.core.windows.net/devstoreaccount1";

        public const string AzureBlobAccountName = "devstoreaccount1";

        public const string AzureBlobAccountKey = "Eby8vdM02xNOcqFlqUwJPLlmEtlCDXJ1OUzFT50uSRZ6IFsuFq2UVErCz4I6tq/K1SZFPTOtr/KBHBeksoGMGw==";

        /// <summary>
        /// The container that holds the picture files, each under its own file name.
        /// </summary>
        public const string AzurePicturesContainerName = "pictures";

        #endregion // Azure

        #region Speech

        /// <summary>
        /// Subscription key of the speech service, sent when a token is requested.
        /// </summary>
        public const string SpeechApiKey = "YOUR_SPEECH_API_KEY";

        /// <summary>
        /// Issues the bearer token the recognition requests carry.
        /// </summary>
        public const string SpeechAuthenticationTokenEndpoint = "https://westeurope.api.cognitive.microsoft.com/sts/v1.0";

        /// <summary>
        /// Base of the recognition requests; the service appends the conversation path.
        /// </summary>
        public const string SpeechRecognitionEndpoint = "https://westeurope.stt.speech.microsoft.com/speech/recognition";

        #endregion // Speech
    }
}
