/*
 * Exercises the branches in which LicenseValidationService refuses a login or throws. A local
 * IApiService answers the licence query with a preset response and records what was asked for.
 * Validate checks that each query used the login's AdrNr and its first Guid, then returns the
 * verdict.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrineVio.Core.Models.API;
using BrineVio.Core.Services.API;
using BrineVio.Core.Services.UserAuth;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace BrineVio.Tests.Rules
{
    /// <summary>
    /// The refusing branches of the licence rules that guard a login.
    /// </summary>
    public class LicenseValidationServiceTests
    {
        /// <summary>
        /// Only the licence query is answered. A call to LogInAsync throws, which would fail the
        /// test.
        /// </summary>
        private sealed class LicenseApi : IApiService
        {
            public LicenseResponseModel License { get; set; }
            public string AskedFor { get; private set; }

            public Task<LoginResponseModel> LogInAsync(LoginRequestModel request) => throw new NotSupportedException();

            public Task<LicenseResponseModel> GetLicenseInfoAsync(string kundenNr, Guid userGuid)
            {
                // Records the request as "customer/guid" so Validate can check which values were
                // used.
                AskedFor = $"{kundenNr}/{userGuid}";
                return Task.FromResult(License);
            }
        }

        private static readonly Guid UserGuid = Guid.NewGuid();

        private static LoginResponseModel Login(params Guid[] guids) =>
            new LoginResponseModel { Data = new LoginResponseModel.DataModel { AdrNr = 4711, Guid = guids } };

        /// <summary>
        /// An empty argument list gives AppIds null, the same as a missing list.
        /// </summary>
        private static LicenseResponseModel Licence(params (string App, DateTime Expires)[] apps) =>
            new LicenseResponseModel
            {
                Data = new LicenseResponseModel.DataModel
                {
                    AppIds = apps == null ? null : apps.Length == 0 ? null : new List<LicenseResponseModel.AppIdModel>(
                        Array.ConvertAll(apps, a => new LicenseResponseModel.AppIdModel { AppId = a.App, ExpiredDate = a.Expires })),
                }
            };

        private static async Task<bool> Validate(LicenseResponseModel licence)
        {
            var api = new LicenseApi { License = licence };
            var service = new LicenseValidationService(api, NullLogger<LicenseValidationService>.Instance);
            // The login carries two Guids, and the next line expects the first one in the query.
            var valid = await service.ValidateLicenseAsync(Login(UserGuid, Guid.NewGuid()));
            Assert.Equal($"4711/{UserGuid}", api.AskedFor);
            return valid;
        }

        [Fact]
        public async Task NoDataRefuses()
        {
            Assert.False(await Validate(null));
            Assert.False(await Validate(new LicenseResponseModel()));
        }

        [Fact]
        public async Task NoAppIdsOrOtherAppRefuses()
        {
            Assert.False(await Validate(Licence()));
            // An app id other than the one checked for refuses, even when its expiry is a year
            // away.
            Assert.False(await Validate(Licence(("V_OTHER_APP", DateTime.Today.AddYears(1)))));
        }

        [Fact]
        public async Task ExpiredYesterdayRefuses()
        {
            // Only a date in the past is checked; an expiry of today is not covered here.
            Assert.False(await Validate(Licence(("V_DQ_AUSMASS_MOB", DateTime.Today.AddDays(-1)))));
        }

        [Fact]
        public async Task MissingUserGuidThrows()
        {
            var service = new LicenseValidationService(new LicenseApi(), NullLogger<LicenseValidationService>.Instance);

            // A null login throws ArgumentNullException, and a login with an empty Guid list
            // throws ArgumentException.
            await Assert.ThrowsAsync<ArgumentNullException>(() => service.ValidateLicenseAsync(null));
            await Assert.ThrowsAsync<ArgumentException>(() => service.ValidateLicenseAsync(Login()));
        }
    }
}
