/*
 * Maps the login response JSON: a success flag, a result string and a data block. The data block
 * carries AdrNr, a GUID array, DblibWebSrvcURI, username and name fields, a second username and
 * password pair, and a domain list. Fields missing from the JSON keep their defaults: null for
 * references, 0 for AdrNr and false for IsSuccess.
 */
namespace BrineVio.Core.Models.API
{
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;

    public class LoginResponseModel
    {
        [JsonProperty("data")]
        public DataModel Data { get; set; }

        [JsonProperty("result")]
        public string Result { get; set; }

        [JsonProperty("isSuccess")]
        public bool IsSuccess { get; set; }

        public class DataModel
        {
            [JsonProperty("adrNr")]
            public int AdrNr { get; set; }

            /// <summary>
            /// Reads a JSON array of GUID strings into Guid values.
            /// </summary>
            [JsonProperty("guid")]
            public Guid[] Guid { get; set; }

            [JsonProperty("dblibWebSrvcURI")]
            public string DblibWebSrvcURI { get; set; }

            [JsonProperty("username")]
            public string Username { get; set; }

            [JsonProperty("name")]
            public string Name { get; set; }

            [JsonProperty("prename")]
            public string Prename { get; set; }

            [JsonProperty("seldenorUserUsername")]
            public string SeldenorUserUsername { get; set; }

            [JsonProperty("seldenorUserPassword")]
            public string SeldenorUserPassword { get; set; }

            /// <summary>
            /// Each domain carries only a name.
            /// </summary>
            [JsonProperty("domains")]
            public IList<DomainModel> Domains { get; set; }
        }

        public class DomainModel
        {
            [JsonProperty("name")]
            public string Name { get; set; }
        }
    }
}
