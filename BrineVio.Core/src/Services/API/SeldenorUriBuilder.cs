/*
 * Builds the URI strings for the web API, the GPS service, login, password reset and license info.
 * UriForLogin and UriForPasswordReset are constant strings, and the others assemble their pieces.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace BrineVio.Core.Services.API
{
  public sealed class SeldenorUriBuilder : ISeldenorUriBuilder
  {
    /// <summary>
    /// Joins the base, "webapi/", the domain and the function as a query, making sure exactly one
    /// slash follows the base. Example: base ws, domain d, function f and args "a=1","b=2" give
    /// ws/webapi/d/?sFunction=f&amp;a=1&amp;b=2. Args are appended as written with no encoding, so
    /// each must already be a key=value pair, and null args adds nothing.
    /// </summary>
    public string UriForFunction(string function, string webserviceUri, string domain, params string[] args)
    {
      var stringBuilder = new StringBuilder();
      stringBuilder.Append(webserviceUri);
      if (!webserviceUri.EndsWith("/", StringComparison.Ordinal))
      {
        stringBuilder.Append("/");
      }
      stringBuilder.Append("webapi/").Append(domain).Append("/");
      stringBuilder.Append("?sFunction=").Append(function);
      if (args != null)
      {
        foreach (var arg in args)
        {
          stringBuilder.Append("&").Append(arg);
        }
      }
      return stringBuilder.ToString();
    }

    /// <summary>
    /// The fixed base has no trailing slash, so the result is always that base, then "/Sys/rest/",
    /// then the service name.
    /// </summary>
    public string UriForGPSWebservice(string service)
    {
      var gpsWebServiceUri = "https://gps.service.example/GPSWebService";
      var stringBuilder = new StringBuilder();
      stringBuilder.Append(gpsWebServiceUri);
      if (!gpsWebServiceUri.EndsWith("/", StringComparison.Ordinal))
      {
        stringBuilder.Append("/");
      }
      stringBuilder.Append("Sys/rest/");
      stringBuilder.Append(service);
      return stringBuilder.ToString();
    }

    public string UriForLogin { get => "https://login.portal.example/authentication/login"; }

    public string UriForPasswordReset { get => "https://info.portal.example:443/authentication/PWResetRequest"; }

    /// <summary>
    /// kundenNr and the Guid, in its default hyphenated form, become path segments, and the flag
    /// becomes LicRequestFilter=1 or 0.
    /// </summary>
    public string UriForLicenseInfo(string kundenNr, Guid userGuid, bool licenseFilter)
    {
      if (kundenNr == null)
      {
        throw new ArgumentNullException(nameof(kundenNr));
      }

      return $"https://info.service.example/workspace/{kundenNr}/{userGuid}" + $"/Licenseinfos?LicRequestFilter={(licenseFilter ? 1 : 0)}";
    }
  }
}
