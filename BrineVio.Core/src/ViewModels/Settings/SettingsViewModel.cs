/*
 * Backs the settings screen. Three toggles write straight through to the settings adapter, and the
 * account label and app version are fixed at construction. Two commands run the same two-step
 * sync: pictures first, and tables only if pictures succeeded, each step wrapped in a loading
 * dialog. A manual sync only alerts on failure and then refreshes the pending-operation count.
 * Logout instead asks whether to continue after a failed step and, if allowed, deletes stored PDFs
 * and signatures, logs out and navigates to the login screen.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Seldenor.FormsKit;
using BrineVio.Core.Adapters;
using BrineVio.Core.Helpers;
using BrineVio.Core.Models.Azure.Filters;
using BrineVio.Core.Services.Azure;
using BrineVio.Core.Services.PDF;
using BrineVio.Core.Services.Signature;
using BrineVio.Core.Services.UserAuth;
using BrineVio.Core.ViewModels.UserAuth;

namespace BrineVio.Core.ViewModels.Settings
{
    public class SettingsViewModel : ViewModelBase
    {
        #region Fields
        
        private readonly IPdfGeneratorService _pdfService;
        private readonly IAzureSyncService _azureSyncService;
        private readonly ISettingsAdapter _settingsAdapter;
        private readonly IUserAuthService _userAuthService;
        private readonly ISignatureService _signatureService;
        /// <summary>
        /// Backing fields for the toggles; Initialize fills them directly from the adapter so that
        /// loading does not go through the setters and write the same values back.
        /// </summary>
        private bool _isMeasurementAutoSyncEnabled;
        private long _pendingOperations;
        private bool _useInBuildCamera;
        private bool _automaticNewRecord;
        
        #endregion // Fields
        
        #region Constructors
        
        public SettingsViewModel(
            ILocaleAdapter localeAdapter,
            IExtendedUserDialogs dialogs,
            IMvxNavigationService navigationService,
            IUserAuthService userAuthService,
            IAzureSyncService azureSyncService,
            ISignatureService signatureService,
            IPdfGeneratorService pdfService,
            IAppInfoAdapter appInfoAdapter,
            ISettingsAdapter settingsAdapter,
            ILoggerFactory loggerFactory)
            : base(localeAdapter, dialogs, navigationService, loggerFactory)
        {
            _userAuthService = userAuthService;
            _azureSyncService = azureSyncService;
            _pdfService = pdfService;
            _signatureService = signatureService;
            _settingsAdapter = settingsAdapter;

            // The localized format string receives two arguments, the user's full name then the
            // user id; both are read once, so the label does not change while this view model
            // lives.
            UserName = string.Format(
                Resources["SettingsPageLabelAccountFormatted"],
                settingsAdapter.UserFullName,
                settingsAdapter.UserId);

            AppVersion = appInfoAdapter.AppVersion;

            LogOutCommand = new MvxAsyncCommand(async () => await TryLogOutAsync());
            PerformSyncCommand = new MvxAsyncCommand(async () => await PerformAzureSynchronizationAsync());
        }
        
        #endregion // Constructors
        
        #region Properties

        public bool IsMeasurementAutoSyncEnabled
        {
            get => _isMeasurementAutoSyncEnabled;
            set
            {
                // An unchanged value returns early, so the adapter is not written again; a change
                // is stored in the field and the adapter setting by one chained assignment, and
                // the other two toggles follow the same rule.
                if (_isMeasurementAutoSyncEnabled == value)
                {
                    return;
                }
                _settingsAdapter.SyncMeasurementsAutomatically = _isMeasurementAutoSyncEnabled = value;
            }
        }

        public long PendingOperations
        {
            get => _pendingOperations;
            // Only Initialize and the manual sync update the count, and SetProperty notifies
            // bindings when it changes.
            private set => SetProperty(ref _pendingOperations, value);
        }

        public bool UseInBuildCamera
        {
            get => _useInBuildCamera;
            set
            {
                if (_useInBuildCamera == value)
                {
                    return;
                }
                _settingsAdapter.UseInBuildCamera = _useInBuildCamera = value;
            }
        }

        public bool AutomaticNewRecord
        {
            get => _automaticNewRecord;
            set
            {
                if (_automaticNewRecord == value)
                {
                    return;
                }

                _settingsAdapter.AutomaticNewRecord = _automaticNewRecord = value;
            }
        }

        /// <summary>
        /// Computed on each access from the platform check rather than read from a setting.
        /// </summary>
        public bool InBuiltCameraAvailable => this.IsAndroid();

        public string AppVersion { get; }

        public string UserName { get; }

        public ICommand LogOutCommand { get; }

        public ICommand PerformSyncCommand { get; }

        #endregion // Properties
        
        #region Public Methods

        public override async Task Initialize()
        {
            _isMeasurementAutoSyncEnabled = _settingsAdapter.SyncMeasurementsAutomatically;
            _useInBuildCamera = _settingsAdapter.UseInBuildCamera;
            _automaticNewRecord = _settingsAdapter.AutomaticNewRecord;

            PendingOperations = await _azureSyncService.GetPendingOperationsAsync();

            await base.Initialize();
        }
        #endregion // Public Methods
        #region Private Methods

        private async Task PerformAzureSynchronizationAsync()
        {
            IAzureSyncFilterable filterData = _settingsAdapter.GetAzureSyncFilter();
            // The picture sync starts when this argument is evaluated, before SyncTaskAsync shows
            // the loading dialog; the table sync call sits inside the if, so it is never started
            // when the picture step fails.
            var isSynced = await SyncTaskAsync(_azureSyncService.SyncPicturesAsync(filterData));
            if (isSynced)
            {
                isSynced = await SyncTaskAsync(_azureSyncService.SyncTablesAsync(filterData));
            }
            if (isSynced)
            {
                Log.LogDebug("Sync succeeded");
            }
            // Refreshed after success and failure alike, so the shown count reflects whatever the
            // sync left queued.
            PendingOperations = await _azureSyncService.GetPendingOperationsAsync();
        }

        private async Task TryLogOutAsync()
        {
            IAzureSyncFilterable filterData = _settingsAdapter.GetAzureSyncFilter();
            // Unlike the manual sync, a failed step does not end the flow by itself:
            // LogOutSyncTaskAsync returns the user's answer, so choosing to log out anyway moves
            // on to the table step and then to the logout.
            var canLogOut = await LogOutSyncTaskAsync(_azureSyncService.SyncPicturesAsync(filterData));
            if (canLogOut)
            {
                canLogOut = await LogOutSyncTaskAsync(_azureSyncService.SyncTablesAsync(filterData));
            }
            if (canLogOut)
            {
                await LogOutAsync();
            }
        }

        private async Task<bool> SyncTaskAsync(Task<Models.Azure.AzureSyncResult> syncTask)
        {
            Dialogs.ShowLoading(Resources["SettingsPageDialogSyncWorking"]);

            var result = await syncTask;

            Dialogs.HideLoading();

            if (result.IsSuccess)
            {
                return true;
            }

            // The alert embeds result.Error in the localized message and offers a single dismiss
            // button; returning false then makes the caller skip the remaining step.
            await Dialogs.AlertAsync(
                string.Format(Resources["SettingsPageDialogSyncFailed"], result.Error),
                Resources["MainPageDialogWarning"],
                Resources["MainPageDialogCancel"]);

            return false;
        }

        private async Task<bool> LogOutSyncTaskAsync(Task<Models.Azure.AzureSyncResult> syncTask)
        {
            Dialogs.ShowLoading(Resources["MainPageDialogLogginOut"]);

            var result = await syncTask;

            Dialogs.HideLoading();

            if (result.IsSuccess)
            {
                return true;
            }

            // True when the user picks the log-out button, letting TryLogOutAsync continue despite
            // the failed sync; false on cancel, which stops the logout.
            return await Dialogs.ConfirmAsync(string.Format(Resources["MainPageDialogAzureSyncFailed"],
                result.Error),
                Resources["MainPageDialogWarning"],
                Resources["MainPageDialogLogOut"],
                Resources["MainPageDialogCancel"]);
        }

        private async Task LogOutAsync()
        {
            // The three clean-up calls start together and are awaited as one; if any of them
            // faults, awaiting WhenAll rethrows and the navigation to LoginViewModel below does
            // not happen.
            await Task.Run(() => Task.WhenAll(_pdfService.DeleteAllAsync(),
                _signatureService.DeleteAllAsync(),
                _userAuthService.LogOutAsync()));

            await NavigateAsync<LoginViewModel>();
        }
        #endregion // Private Methods
    }
}
