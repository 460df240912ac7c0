namespace BrineVio.Core.Localization
{
    /// <summary>
    /// Keys of the AppStrings resources that services read through LocalizedResources. Each value
    /// is the key's own name.
    /// </summary>
    public static class LocalizedResourceKey
    {
        public const string AzureSyncServiceOffline = nameof(AzureSyncServiceOffline);
        public const string AzureSyncServiceCannotDeleteImageUnknown = nameof(AzureSyncServiceCannotDeleteImageUnknown);
        public const string UserAuthServiceErrorUnableToConnect = nameof(UserAuthServiceErrorUnableToConnect);
        public const string UserAuthServiceErrorNoLicense = nameof(UserAuthServiceErrorNoLicense);
    }
}
