// Stand-in for MvvmCross (not served here): the core application object (registers services and
// the app start) and the app start that navigates to the first view model.
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using MvvmCross.Logging;
using MvvmCross.Navigation;

namespace MvvmCross.ViewModels
{
    public interface IMvxApplication
    {
        /// <summary>
        /// Called once by the setup, after the platform registrations.
        /// </summary>
        void Initialize();

        /// <summary>
        /// Called by the app start before the first navigation.
        /// </summary>
        Task Startup();
    }

    public class MvxApplication : IMvxApplication
    {
        public virtual void Initialize()
        {
        }

        public virtual Task Startup()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// The app start is built through the container when it is first resolved, so its
        /// constructor gets the IMvxApplication and IMvxNavigationService.
        /// </summary>
        protected void RegisterCustomAppStart<TMvxAppStart>()
            where TMvxAppStart : class, IMvxAppStart
        {
            Mvx.IoCProvider.RegisterSingleton<IMvxAppStart>(() => Mvx.IoCProvider.IoCConstruct<TMvxAppStart>());
        }
    }

    public interface IMvxAppStart
    {
        bool IsStarted { get; }

        /// <summary>
        /// Starts without waiting; a failure is logged.
        /// </summary>
        void Start(object hint = null);

        Task StartAsync(object hint = null);
    }

    public class MvxAppStart<TViewModel> : IMvxAppStart
        where TViewModel : IMvxViewModel
    {
        public MvxAppStart(IMvxApplication application, IMvxNavigationService navigationService)
        {
            Application = application;
            NavigationService = navigationService;
        }

        protected IMvxApplication Application { get; }

        protected IMvxNavigationService NavigationService { get; }

        public bool IsStarted { get; private set; }

        public void Start(object hint = null)
        {
            MvxNotifyTask.Create(() => StartAsync(hint));
        }

        /// <summary>
        /// Each call navigates again; an exception from the navigation is passed on.
        /// </summary>
        public async Task StartAsync(object hint = null)
        {
            await Application.Startup();
            await NavigateToFirstViewModel(hint);
            IsStarted = true;
        }

        protected virtual async Task NavigateToFirstViewModel(object hint = null)
        {
            if (!await NavigationService.Navigate<TViewModel>())
            {
                MvxLogHost.GetLog(GetType().Name).LogWarning($"The first view model {typeof(TViewModel).Name} was not shown");
            }
        }
    }
}
