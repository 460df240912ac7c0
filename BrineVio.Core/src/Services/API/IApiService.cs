/*
 * Declares asynchronous API calls: logging in with a request model, and fetching license info by
 * kundenNr and user GUID.
 */
using System;
using System.Threading.Tasks;
using BrineVio.Core.Models.API;

namespace BrineVio.Core.Services.API
{
    public interface IApiService
    {
        Task<LoginResponseModel> LogInAsync(LoginRequestModel request);

        Task<LicenseResponseModel> GetLicenseInfoAsync(string kundenNr, Guid userGuid);
    }
}
