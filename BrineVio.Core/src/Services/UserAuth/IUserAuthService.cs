/*
 * Logs in with credentials and a permanent-login flag, passing a picker function that chooses one
 * string from a list, and logs out.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using static System.Environment;

namespace BrineVio.Core.Services.UserAuth
{
    public interface IUserAuthService
    {
        bool IsAuthenticated { get; }

        Task<(bool Success, string ErrorMessage)> LogInAsync(string login, string password, bool permanentLogin, Func<IEnumerable<string>, Task<string>> pickerFunc);

        Task<bool> LogOutAsync();
    }
}
