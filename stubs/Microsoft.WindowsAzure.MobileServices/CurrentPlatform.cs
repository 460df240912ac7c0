// Stand-in for the Azure Mobile Apps client (not served): the platform hook an Android app calls at
// start. Everything here is plain .NET, so there is nothing to load.
namespace Microsoft.WindowsAzure.MobileServices
{
    public static class CurrentPlatform
    {
        public static void Init()
        {
        }
    }
}
