/*
 * Shared base for the app's view models. It provides localized resources built from the locale
 * adapter, the dialog service and a busy flag. It adds helpers for raising several property
 * changes and typed wrappers around the MvvmCross navigation service. A once-only PostInitialize
 * hook fires from Initialize on iOS and from ViewAppearing on Android, with one flag keeping it to
 * a single run. Generic subclasses add a Prepare parameter, a typed close result, or both: closing
 * without a result hands null to the awaiting caller, and destroying a finishing view cancels a
 * result that is still pending.
 */
using System;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Microsoft.Extensions.Logging;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Seldenor.FormsKit;
using BrineVio.Core.Adapters;
using BrineVio.Core.Helpers;
using BrineVio.Core.Localization;

namespace BrineVio.Core.ViewModels
{
    public class ViewModelBase : MvxNavigationViewModel
    {
        #region Fields
        
        private readonly ILocaleAdapter _localeAdapter;
        private readonly IExtendedUserDialogs _dialogs;
        /// <summary>
        /// Created only when a locale adapter is given; Resources throws rather than returning null
        /// when it is missing.
        /// </summary>
        private readonly LocalizedResources _resources;
        private bool _isPostInitialized;
        private bool _isBusy;
        
        #endregion // Fields
        
        #region Properties

        protected ILocaleAdapter LocaleAdapter => _localeAdapter
                                                  ?? throw new InvalidOperationException(
                                                      $"{nameof(ILocaleAdapter)} is not initialized in this ViewModel");

        public IExtendedUserDialogs Dialogs => _dialogs;
        
        public LocalizedResources Resources => _resources
                                               ?? throw new InvalidOperationException(
                                                   $"{nameof(LocalizedResources)} is not initialized in this ViewModel");
        
        public virtual bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        #endregion // Properties

        #region Constructors

        /// <summary>
        /// The shorter constructors pass null for dialogs and the navigation service, so Dialogs,
        /// ShowError and the navigation and close helpers need the four-argument constructor.
        /// </summary>
        protected ViewModelBase(
            ILocaleAdapter localeAdapter)
            : this(localeAdapter, default, default, default)
        { }

        protected ViewModelBase(
            ILocaleAdapter localeAdapter,
            ILoggerFactory loggerFactory)
            : this(localeAdapter, default, default, loggerFactory)
        { }

        protected ViewModelBase(
            ILocaleAdapter localeAdapter,
            IExtendedUserDialogs dialogs,
            IMvxNavigationService navigationService,
            ILoggerFactory logProvider)
            : base(logProvider, navigationService)
        {
            _localeAdapter = localeAdapter;
            _dialogs = dialogs;

            if (localeAdapter != null)
            {
                _resources = new LocalizedResources(localeAdapter);
            }
        }

        #endregion // Constructors
        
        #region Protected Methods

        protected void RaisePropertiesChanged(params string[] properties)
        {
            // A null array is ignored; otherwise each name is raised in the order given.
            if (properties != null)
            {
                foreach (var property in properties)
                {
                    RaisePropertyChanged(property);
                }
            }
        }

        /// <summary>
        /// Same as the string overload, with the names taken from property expressions such as
        /// () => this.Text. Value-typed properties arrive wrapped in a conversion to object.
        /// </summary>
        protected void RaisePropertiesChanged(params Expression<Func<object>>[] properties)
        {
            if (properties != null)
            {
                foreach (var property in properties)
                {
                    var body = property.Body is UnaryExpression unary ? unary.Operand : property.Body;
                    // For () => IsBusy the conversion is stripped and "IsBusy" is raised; a body
                    // that is not a member access, such as a method call, makes this cast throw
                    // InvalidCastException.
                    RaisePropertyChanged(((MemberExpression)body).Member.Name);
                }
            }
        }

        protected void ShowError(string message)
        {
            Dialogs.ErrorToast(message);
        }
        
        #endregion // Protected Methodss
        
        #region Virtual Methods

        /// <summary>
        /// Returns an already completed task; overrides are started by the lifecycle methods below
        /// but not awaited.
        /// </summary>
        protected virtual Task PostInitialize() => Task.FromResult(false);
        
        #endregion // Virtual Methods

        #region Public Methods
        
        public override Task Initialize()
        {
            if (this.IsiOS() && !_isPostInitialized)
            {
                // The flag is set before the hook starts, so a repeated Initialize cannot start it
                // a second time.
                _isPostInitialized = true;
                PostInitialize().DiscardTask();
            }

            return base.Initialize();
        }

        public override void ViewAppearing()
        {
            // On Android the hook waits until the view is appearing; the shared flag keeps it to
            // one run even when the view appears repeatedly.
            if (this.IsAndroid() && !_isPostInitialized)
            {
                _isPostInitialized = true;
                PostInitialize().DiscardTask();
            }

            base.ViewAppearing();
        }

        protected Task NavigateAsync<TViewModel>()
            where TViewModel : IMvxViewModel
        {
            return NavigationService.Navigate<TViewModel>();
        }

        protected Task NavigateAsync<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = default)
            where TViewModel : IMvxViewModel<TParameter>
        {
            return NavigationService.Navigate<TViewModel, TParameter>(param, presentationBundle);
        }

        protected Task<TResult> NavigateAsync<TViewModel, TParameter, TResult>(
            TParameter param,
            IMvxBundle presentationBundle = default,
            CancellationToken cancellationToken = default)
            where TResult : class
            where TViewModel : IMvxViewModel<TParameter, TResult>
        {
            return NavigationService.Navigate<TViewModel, TParameter, TResult>(
                param,
                presentationBundle,
                cancellationToken);
        }

        protected Task<TResult> NavigateAsync<TViewModel, TResult>(
            IMvxBundle presentationBundle = default,
            CancellationToken cancellationToken = default)
            where TResult : class
            where TViewModel : IMvxViewModelResult<TResult>
        {
            return NavigationService.Navigate<TViewModel, TResult>(
                presentationBundle,
                cancellationToken);
        }

        /// <summary>
        /// Closes without a result; ViewModelResultBase overrides this to close with a null result
        /// instead.
        /// </summary>
        protected virtual Task<bool> CloseAsync()
        {
            return NavigationService.Close(this);
        }

        #endregion // Public Methods
    }
    
    public abstract class ViewModelBase<TParameter> : ViewModelBase, IMvxViewModel<TParameter>
    {
        protected ViewModelBase(
            ILocaleAdapter localeAdapter,
            IExtendedUserDialogs dialogs,
            IMvxNavigationService navigationService,
            ILoggerFactory loggerFactory)
            : base(localeAdapter, dialogs, navigationService, loggerFactory)
        { }

        public abstract void Prepare(TParameter parameter);
    }

    public abstract class ViewModelResultBase<TResult> : ViewModelBase, IMvxViewModelResult<TResult>
        where TResult : class
    {
        protected ViewModelResultBase(
            ILocaleAdapter localeAdapter,
            IExtendedUserDialogs dialogs,
            IMvxNavigationService navigationService,
            ILoggerFactory loggerFactory)
            : base(localeAdapter, dialogs, navigationService, loggerFactory)
        { }

        /// <summary>
        /// Completion source behind the result the navigating caller awaits; ViewDestroy cancels it
        /// if it is still open.
        /// </summary>
        public TaskCompletionSource<object> CloseCompletionSource { get; set; }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            // With ?. a null source makes the comparison false, so nothing is cancelled; otherwise
            // a finishing view whose result was never set cancels the caller's task instead of
            // leaving it pending forever.
            if (viewFinishing
                && CloseCompletionSource?.Task.IsCompleted == false
                && !CloseCompletionSource.Task.IsFaulted)
            {
                CloseCompletionSource?.TrySetCanceled();
            }

            base.ViewDestroy(viewFinishing);
        }

        protected override Task<bool> CloseAsync()
        {
            // default(TResult) is null because TResult is limited to classes, so every plain
            // close, such as a cancel command, hands null to the awaiting caller.
            return CloseAsync(default(TResult));
        }

        protected virtual Task<bool> CloseAsync(TResult result)
        {
            return NavigationService.Close(this, result);
        }
    }

    public abstract class ViewModelBase<TParameter, TResult>
        : ViewModelResultBase<TResult>, IMvxViewModel<TParameter, TResult>
        where TResult : class
    {
        protected ViewModelBase(
            ILocaleAdapter localeAdapter,
            IExtendedUserDialogs dialogs,
            IMvxNavigationService navigationService,
            ILoggerFactory loggerFactory)
            : base(localeAdapter, dialogs, navigationService, loggerFactory)
        { }

        public abstract void Prepare(TParameter parameter);
    }
}
