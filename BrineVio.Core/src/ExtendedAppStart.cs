/*
 * Runs the MvvmCross app start so that navigation to the first view model happens once per
 * instance, and later calls return without navigating.
 */
using System.Threading.Tasks;
using MvvmCross.Base;
using MvvmCross.Exceptions;
using MvvmCross.IoC;
using MvvmCross.ViewModels;
using MvvmCross.Logging;
using MvvmCross.Navigation;

namespace BrineVio.Core
{
    /// <summary>
    /// ViewModel creation strategy with init pattern.
    /// </summary>
    public class ExtendedAppStart<TViewModel> : MvxAppStart<TViewModel>
        where TViewModel : IMvxViewModel
    {
        private bool Loaded { get; set; }

        public ExtendedAppStart(IMvxApplication application, IMvxNavigationService navigationService) : base(application, navigationService)
        {
        }

        protected override async Task NavigateToFirstViewModel(object hint = null)
        {
            if (Loaded)
            {
                return;
            }

            await base.NavigateToFirstViewModel(hint);

            // The flag is set only after the base navigation finishes, so a call that throws
            // leaves it false and the next call tries again.
            Loaded = true;
        }
    }
}
