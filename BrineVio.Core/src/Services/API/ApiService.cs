/*
 * Calls the login and license web services over one HttpClient and turns their JSON replies into
 * response models. The client is built once per service on the adapter's handler, with the
 * adapter's timeout and a user agent taken from device and app info. Both calls throw
 * HttpRequestException on a non-success status before reading the body, then deserialize by
 * streaming rather than reading the whole reply into a string first.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using BrineVio.Core.Adapters;
using BrineVio.Core.Models.API;
using BrineVio.Core.Services.API;
using Seldenor.HttpClient.Extensions.Core;
using Xamarin.Essentials.Interfaces;

namespace BrineVio.Core.Services.API
{

  public sealed class ApiService : IApiService
  {
    readonly HttpClient _httpClient;
    readonly JsonSerializer _serializer;
    readonly ISeldenorUriBuilder _uriBuilder;

    public ApiService(ISeldenorUriBuilder uriBuilder, INativeHttpAdapter httpAdapter, IDeviceInfo deviceInfo, IAppInfo appInfo)
    {
      var httpMessageHandler = httpAdapter.HttpMessageHandler;
      _httpClient = new HttpClient(httpMessageHandler);
      _httpClient.Timeout = httpAdapter.ServerTimeout;
      _httpClient.SetUserAgent(deviceInfo, appInfo);
      _serializer = new JsonSerializer();
      _uriBuilder = uriBuilder;
    }

    /// <summary>
    /// Posts the request as UTF-8 JSON to the fixed login URI. EnsureSuccessStatusCode runs before
    /// any reading, so an error response is never parsed as a login reply.
    /// </summary>
    public async Task<LoginResponseModel> LogInAsync(LoginRequestModel request)
    {
      var uri = _uriBuilder.UriForLogin;
      var requestStr = JsonConvert.SerializeObject(request);
      var content = new StringContent(requestStr, Encoding.UTF8, "application/json");
      var response = await _httpClient.PostAsync(uri, content);
      response.EnsureSuccessStatusCode();
      using (var stream = await response.Content.ReadAsStreamAsync())
      using (var reader = new System.IO.StreamReader(stream))
      using (var jsonTextReader = new JsonTextReader(reader))
      {
        var users = _serializer.Deserialize<LoginResponseModel>(jsonTextReader);
        return users;
      }
    }

    /// <summary>
    /// Requests license info with licenseFilter set, which the URI builder turns into
    /// LicRequestFilter=1. A null kundenNr throws inside the builder before any request is sent.
    /// </summary>
    public async Task<LicenseResponseModel> GetLicenseInfoAsync(string kundenNr, Guid userGuid)
    {
      var uri = _uriBuilder.UriForLicenseInfo(kundenNr, userGuid, licenseFilter: true);
      var response = await _httpClient.GetAsync(uri);
      response.EnsureSuccessStatusCode();
      using (var stream = await response.Content.ReadAsStreamAsync())
      using (var reader = new System.IO.StreamReader(stream))
      using (var jsonTextReader = new JsonTextReader(reader))
      {
        var users = _serializer.Deserialize<LicenseResponseModel>(jsonTextReader);
        return users;
      }
    }
  }

}
