/*
 * Logs a user in against the API, checks the license, and asks the user to choose a domain when
 * several are offered. It then stores the credentials and the chosen domain in settings. Logging
 * out clears the offline sync store and the stored user. A non-empty stored user id counts as
 * being authenticated. The exception reporter's user info is set after login attempts and removed
 * on logout.
 */
using Microsoft.Extensions.Logging;
using BrineVio.Core.Adapters;
using BrineVio.Core.Localization;
using BrineVio.Core.Models.API;
using BrineVio.Core.Services.API;
using BrineVio.Core.Services.Azure;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace BrineVio.Core.Services.UserAuth
{
    public class UserAuthService : IUserAuthService
    {
        private readonly IApiService _apiService;
        private readonly ILicenseValidationService _licenseValidationService;
        private readonly IAzureEasyTablesService _azureService;
        private readonly ISettingsAdapter _settingsAdapter;
        private readonly INetworkStatsAdapter _networkStatsAdapter;
        private readonly IExceptionReporterAdapter _exceptionReporterAdapter;
        private readonly LocalizedResources _localizedResources;
        private readonly ILogger<UserAuthService> _log;

        public UserAuthService(
            IApiService apiService,
            ILicenseValidationService licenseValidationService,
            IAzureEasyTablesService azureService,
            ISettingsAdapter settingsAdapter,
            INetworkStatsAdapter networkStatsAdapter,
            IExceptionReporterAdapter exceptionReporterAdapter,
            ILocaleAdapter localeAdapter,
            ILogger<UserAuthService> log)
        {
            _apiService = apiService;
            _licenseValidationService = licenseValidationService;
            _azureService = azureService;
            _settingsAdapter = settingsAdapter;
            _networkStatsAdapter = networkStatsAdapter;
            _localizedResources = new LocalizedResources(localeAdapter);
            _exceptionReporterAdapter = exceptionReporterAdapter;
            _log = log;
        }

        public bool IsAuthenticated => !string.IsNullOrEmpty(_settingsAdapter.UserId);

        /// <summary>
        /// Returns (false, message) for an invalid response or a missing license, using the
        /// server's Result text when present and a localized fallback otherwise. It returns (false,
        /// null) when no domain is chosen, and the exception message for any thrown failure.
        /// </summary>
        public async Task<(bool Success, string ErrorMessage)> LogInAsync(
            string login,
            string password,
            bool permanentLogin,
            Func<IEnumerable<string>, Task<string>> pickerFunc)
        {
            _log.LogDebug($"Logging in as {login}...");

            try
            {
                LoginResponseModel result = null;

                // The stopwatch wraps only the API call, and its time is logged only when the
                // response is valid.
                var measurer = new Stopwatch();
                await Task.Run(async () =>
                    {
                        measurer.Start();
                        result = await _apiService.LogInAsync(new LoginRequestModel(login, password));
                        measurer.Stop();
                    });

                if (!await Task.Run(() => IsLoginResultValid(result)))
                {
                    return (Success: false,
                        ErrorMessage: result?.Result
                            ?? _localizedResources[nameof(LocalizedResources.UserAuthServiceErrorUnableToConnect)]);
                }

                _networkStatsAdapter.LogNetworkCall("IApiService.LoginAsync", measurer.ElapsedMilliseconds);

                if (!await Task.Run(async () => await _licenseValidationService.ValidateLicenseAsync(result)))
                {
                    return (Success: false,
                        ErrorMessage: result?.Result
                            ?? _localizedResources[nameof(LocalizedResources.UserAuthServiceErrorNoLicense)]);
                }

                LoginResponseModel.DomainModel pickedDomain = null;

                // A single domain is taken without asking. Otherwise the picker gets the domain
                // names, and a picked name that matches none gives a null domain.
                if (result.Data.Domains.Count == 1)
                {
                    pickedDomain = result.Data.Domains.First();
                }
                else
                {
                    pickedDomain = await PickDomainAsync(pickerFunc, result.Data.Domains);
                }

                if (pickedDomain != null)
                {
                    // Settings are written only after a domain is known, with the permanent flag
                    // set before the user information is saved.
                    _settingsAdapter.UsePermanentSettings = permanentLogin;
                    _settingsAdapter.SaveUserInformation(login, password, result, pickedDomain);

                    return (Success: true, ErrorMessage: null);
                }

                return (Success: false, ErrorMessage: null);
            }
            catch (Exception ex)
            {
                _log.LogWarning(ex, "Cannot execute login request");

                return (Success: false, ErrorMessage: ex.Message);
            }
            finally
            {
                // Runs after success and failure alike, so a user already stored from an earlier
                // login is also reported.
                if (IsAuthenticated)
                {
                    _exceptionReporterAdapter.SetUserInfo(_settingsAdapter.UserId, _settingsAdapter.UserFullName);
                }
            }
        }

        /// <summary>
        /// Clears the sync store first, then the reporter's user info, then the stored settings. It
        /// returns true whenever no exception escapes.
        /// </summary>
        public async Task<bool> LogOutAsync()
        {
            _log.LogDebug("Logging out...");

            await _azureService.InvokeOperationAsync(_azureService.ClearSyncStoreAsync);
            _exceptionReporterAdapter.RemoveUserInfo();
            _settingsAdapter.RemoveUserInformation();
            return true;
        }

        #region Private methods

        /// <summary>
        /// A valid result is non-null and successful with at least one domain; a null Domains list
        /// counts as invalid.
        /// </summary>
        private bool IsLoginResultValid(LoginResponseModel result)
            => result != null && result.IsSuccess && result.Data.Domains?.Any() == true;

        private async Task<LoginResponseModel.DomainModel> PickDomainAsync(
            Func<IEnumerable<string>, Task<string>> pickerFunc,
            IList<LoginResponseModel.DomainModel> domains)
        {
            var pickedDomain = await pickerFunc.Invoke(domains.Select(item => item.Name));

            // Matches by exact name and returns the first domain with that name, or null if none
            // matches.
            return domains.FirstOrDefault(item => item.Name == pickedDomain);
        }

        #endregion
    }
}
