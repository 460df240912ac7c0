// Stand-in for MvvmCross (not served here): the view-model base classes. Only the members the
// code uses.
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using MvvmCross.Navigation;

namespace MvvmCross.ViewModels
{
    public abstract class MvxViewModel : MvxNotifyPropertyChanged, IMvxViewModel
    {
        public MvxNotifyTask InitializeTask { get; set; }

        public virtual void ViewCreated()
        {
        }

        public virtual void ViewAppearing()
        {
        }

        public virtual void ViewAppeared()
        {
        }

        public virtual void ViewDisappearing()
        {
        }

        public virtual void ViewDisappeared()
        {
        }

        public virtual void ViewDestroy(bool viewFinishing = true)
        {
        }

        public virtual void Prepare()
        {
        }

        public virtual Task Initialize()
        {
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// A view model that navigates. Both arguments may be null (list items built with new).
    /// </summary>
    public abstract class MvxNavigationViewModel : MvxViewModel
    {
        private ILogger _log;

        protected MvxNavigationViewModel(ILoggerFactory logFactory, IMvxNavigationService navigationService)
        {
            LoggerFactory = logFactory;
            NavigationService = navigationService;
        }

        protected IMvxNavigationService NavigationService { get; }

        protected ILoggerFactory LoggerFactory { get; }

        /// <summary>
        /// Created on first use, named after the view model's type.
        /// </summary>
        protected ILogger Log =>
            _log ??= LoggerFactory?.CreateLogger(GetType().Name) ?? NullLogger.Instance;
    }
}
