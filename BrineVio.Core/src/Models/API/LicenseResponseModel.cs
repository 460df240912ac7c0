/*
 * Maps the license response JSON: an ignoreAppLicenses flag and a list of app ids, each with an
 * expiry date.
 */
namespace BrineVio.Core.Models.API
{
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using BrineVio.Core.Helpers;

    public class LicenseResponseModel
    {
        [JsonProperty("data")]
        public DataModel Data { get; set; }

        public class DataModel
        {
            [JsonProperty("ignoreAppLicenses")]
            public bool IgnoreAppLicenses { get; set; }

            [JsonProperty("appIDs")]
            public List<AppIdModel> AppIds { get; set; }
        }

        public class AppIdModel
        {
            [JsonProperty("appID")]
            public string AppId { get; set; }

            /// <summary>
            /// Dates are read and written as a two-digit day, two-digit month and four-digit year
            /// separated by dots; text in any other layout fails to deserialize.
            /// </summary>
            [JsonProperty("expiredDate")]
            [JsonConverter(typeof(DateFormatConverter), "dd.MM.yyyy")]
            public DateTime ExpiredDate { get; set; }
        }
    }
}
