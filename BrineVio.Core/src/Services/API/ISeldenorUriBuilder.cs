/*
 * Declares fixed login and password reset URIs, and builds a license info URI from kundenNr, a
 * user GUID and a filter flag.
 */
using System;

namespace BrineVio.Core.Services.API
{
    public interface ISeldenorUriBuilder
    {
        string UriForLogin { get; }

        string UriForPasswordReset { get; }

        string UriForLicenseInfo(string kundenNr, Guid userGuid, bool licenseFilter);
    }
}
