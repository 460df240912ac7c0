/*
 * Decides whether a logged-in user may use this app by asking the API for the user's license info
 * and checking it for a matching, unexpired app entry. The login response supplies the lookup
 * keys: its address number and the first user guid. It returns false with a logged warning when
 * the info is missing, the app entry is absent or the entry has expired. A wildcard flag in the
 * license info returns true without checking any app entry.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using BrineVio.Core.Models.API;
using BrineVio.Core.Services.API;

namespace BrineVio.Core.Services.UserAuth
{
    public class LicenseValidationService : ILicenseValidationService
    {
        #region Members

        /// <summary>
        /// App id the license list is searched for; matching is exact, since Contains on a string
        /// array uses default string equality.
        /// </summary>
        private const string AusmassAppId = "V_DQ_AUSMASS_MOB";

        private readonly IApiService _apiService;
        private readonly ILogger<LicenseValidationService> _log;

        #endregion

        #region Ctors

        public LicenseValidationService(IApiService apiService, ILogger<LicenseValidationService> log)
        {
            _apiService = apiService;
            _log = log;
        }

        #endregion

        #region ILicenseValidationService

        public async Task<bool> ValidateLicenseAsync(LoginResponseModel result)
        {
            if (result == null)
            {
                throw new ArgumentNullException(nameof(result));
            }
            // Guid is a collection and only its first element is used below, so it must hold at
            // least one entry.
            if (result.Data == null || result.Data.Guid == null || !result.Data.Guid.Any())
            {
                throw new ArgumentException("Model has no user guid", nameof(result));
            }

            int adrNr = result.Data.AdrNr;
            Guid guid = result.Data.Guid[0];
            var licensesInfo = await _apiService.GetLicenseInfoAsync(adrNr.ToString(), guid);
            if (licensesInfo == null || licensesInfo.Data == null)
            {
                _log.LogWarning("Unable to retrieve license info");
                return false;
            }
            // Checked before AppIds, so a wildcard user passes even when AppIds is null.
            if (licensesInfo.Data.IgnoreAppLicenses)
            {
                _log.LogDebug("User has a wildcard license");
                return true;
            }
            if (licensesInfo.Data.AppIds == null)
            {
                _log.LogWarning("Unable to retrieve license info");
                return false;
            }

            var trackerAppIds = new[]
            {
                AusmassAppId
            };

            // The first matching entry wins; later entries with the same app id are not inspected.
            var appInfo = licensesInfo.Data.AppIds.FirstOrDefault(x => trackerAppIds.Contains(x.AppId));
            if (appInfo == null)
            {
                _log.LogWarning("Ressourcen app id has not been not found");
                return false;
            }

            // Compares against today's date at midnight local time, so a license expiring later
            // today still passes, while one at yesterday 23:59 is already expired.
            if (appInfo.ExpiredDate < DateTime.Now.Date)
            {
                _log.LogWarning("App license has expired");
                return false;
            }

            return true;
        }

        #endregion
    }
}
