/*
 * Runs the login screen. Stored credentials prefill the fields, and the login command validates
 * them and asks the auth service to sign in. On success it clears the local sync store, pulls
 * tables, commits the password autofill entry and opens the main screen. The auth service gets
 * Handle_PickDomain as a callback for letting the user choose from a list of domains. IsBusy and
 * both text fields feed IsLoginEnabled, which is raised whenever any of them is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Seldenor.PasswordAutofill.Core;
using BrineVio.Core.Adapters;
using BrineVio.Core.Helpers;
using BrineVio.Core.Models.Azure.Filters;
using BrineVio.Core.Services.Azure;
using BrineVio.Core.Services.UserAuth;
using BrineVio.Core.ViewModels.Main;

namespace BrineVio.Core.ViewModels.UserAuth
{
    public sealed class LoginViewModel : ViewModelBase
    {
        #region Fields

        private readonly IUserAuthService _userAuthService;
        private readonly ISettingsAdapter _settingsAdapter;
        private readonly IAzureEasyTablesService _azureTablesService;
        private readonly IAzureSyncService _azureSyncService;
        private readonly IPasswordAutofillAdapter _passwordAutofillAdapter;
        private ICommand _logInCommand;
        private string _email;
        private string _password;
        private bool _shoudSaveLogin;

        #endregion // Fields

        #region Properties

        public ICommand LogInCommand =>
            _logInCommand
            ?? (_logInCommand = new MvxAsyncCommand(async () => await LogInAsync()));

        public string Login
        {
            get => _email;
            // SetProperty only notifies on a change, but IsLoginEnabled is raised on every
            // assignment because it reads this value.
            set { SetProperty(ref _email, value); RaisePropertyChanged(nameof(IsLoginEnabled)); }
        }

        public string Password
        {
            get => _password;
            set { SetProperty(ref _password, value); RaisePropertyChanged(nameof(IsLoginEnabled)); }
        }

        public bool ShoudSaveLogin
        {
            get => _shoudSaveLogin;
            set => SetProperty(ref _shoudSaveLogin, value);
        }

        /// <summary>
        /// IsLoginEnabled is raised because it also reads IsBusy.
        /// </summary>
        public override bool IsBusy
        {
            get => base.IsBusy;
            set
            {
                base.IsBusy = value;
                RaisePropertyChanged(nameof(IsLoginEnabled));
            }
        }

        public bool IsLoginEnabled => !IsBusy && !string.IsNullOrEmpty(Login) && !string.IsNullOrEmpty(Password);

        #endregion // Properties

        #region Constructors

        public LoginViewModel(
            ILocaleAdapter localizeAdapter,
            IExtendedUserDialogs dialogs,
            IMvxNavigationService navigationService,
            ILoggerFactory loggerFactory,
            IUserAuthService userAuthService,
            IAzureEasyTablesService azureTablesService,
            IAzureSyncService azureSyncService,
            ISettingsAdapter settingsAdapter,
            IPasswordAutofillAdapter passwordAutofillAdapter)
            : base(localizeAdapter, dialogs, navigationService, loggerFactory)
        {
            _userAuthService = userAuthService;
            _azureTablesService = azureTablesService;
            _azureSyncService = azureSyncService;
            _settingsAdapter = settingsAdapter;
            _passwordAutofillAdapter = passwordAutofillAdapter;
            // Default for a fresh instance; Initialize then replaces it with the stored
            // UsePermanentSettings value.
            _shoudSaveLogin = true;
        }

        #endregion // Constructors

        #region Public Methods

        public override Task Initialize()
        {
            Login = _settingsAdapter.Login;
            Password = _settingsAdapter.Password;
            ShoudSaveLogin = _settingsAdapter.UsePermanentSettings;

            return base.Initialize();
        }

        #endregion // Public Methods

        #region Private Methods

        private async Task LogInAsync()
        {
            // An empty field is reported with a toast and the service is not called; IsBusy is
            // left untouched on these early returns.
            if (string.IsNullOrEmpty(Login))
            {
                ShowError(Resources["LoginPageErrorEmptyLogin"]);
                return;
            }

            if (string.IsNullOrEmpty(Password))
            {
                ShowError(Resources["LoginPageErrorEmptyPassword"]);
                return;
            }

            IsBusy = true;
            // The service returns a success flag and an error text as a tuple; Handle_PickDomain
            // is handed over as a delegate for the service to call.
            var (result, error) = await _userAuthService.LogInAsync(
                Login,
                Password,
                ShoudSaveLogin,
                Handle_PickDomain);

            if (result)
            {
                // The store is cleared before SyncTablesAsync runs, so the pull fills an empty
                // store; the sync result is not checked before navigating.
                await _azureTablesService.InvokeOperationAsync(_azureTablesService.ClearSyncStoreAsync);
                var syncFilter = _settingsAdapter.GetAzureSyncFilter();
                await _azureSyncService.SyncTablesAsync(syncFilter);
                _passwordAutofillAdapter.Commit();
                await NavigateAsync<MainViewModel>();
            }
            else if (!string.IsNullOrEmpty(error))
            {
                // A failed login with an empty error text shows nothing and only re-enables the
                // form below.
                ShowError(string.Format(Resources["LoginPageErrorCannotLogIn"], error));
            }

            // Reached after the navigation on success as well, so IsBusy is cleared on both paths.
            IsBusy = false;
        }

        public async Task<string> Handle_PickDomain(IEnumerable<string> items)
        {
            // The items are copied into the button array, the two defaults leave the middle
            // arguments unset, and the chosen text goes back to whoever invoked the callback.
            return await Dialogs.ActionSheetAsync(
                Resources["LoginPageTitlePickDomain"],
                Resources["LoginPageButtonCancel"],
                default,
                default,
                items.ToArray());
        }

        #endregion // Private Methods
    }
}
