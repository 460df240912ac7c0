// Stand-in for Acr.UserDialogs (not served here): the shared instance. A platform's Init replaces it with its
// own implementation; without one, the host implementation is used.
namespace Acr.UserDialogs
{
    public static partial class UserDialogs
    {
        static IUserDialogs _instance;

        public static IUserDialogs Instance
        {
            get => _instance ??= new HostUserDialogs();
            set => _instance = value;
        }
    }
}
