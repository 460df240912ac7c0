/*
 * Validates a license from a login response, returning true or false.
 */
using System.Threading.Tasks;

using BrineVio.Core.Models.API;

namespace BrineVio.Core.Services.UserAuth
{
    public interface ILicenseValidationService
    {
        Task<bool> ValidateLicenseAsync(LoginResponseModel result);
    }
}
