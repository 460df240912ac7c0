/*
 * Maps rows of the mobile-service table "project", binding each property to its snake_case column
 * through JsonProperty.
 */
namespace BrineVio.Core.Models.Azure
{
    using Microsoft.WindowsAzure.MobileServices;
    using Newtonsoft.Json;

    /// <summary>
    /// DataTable supplies the server table name, so renaming the class does not change which table
    /// is synced.
    /// </summary>
    [DataTable("project")]
    public sealed class ProjectTableModel : AzureTableModelBase
    {
        [JsonProperty("prj_key")]
        public string PrjKey { get; set; }

        [JsonProperty("auftr_nr")]
        public string AuftrNr { get; set; }

        [JsonProperty("prj_descr")]
        public string PrjDescr { get; set; }

        [JsonProperty("prj_str")]
        public string PrjStr { get; set; }

        [JsonProperty("prj_ort")]
        public string PrjOrt { get; set; }

        [JsonProperty("prj_plz")]
        public string PrjPlz { get; set; }

        /// <summary>
        /// StExec and StEnd are plain bools, so a missing column deserializes as false.
        /// </summary>
        [JsonProperty("st_exec")]
        public bool StExec { get; set; }

        [JsonProperty("st_end")]
        public bool StEnd { get; set; }

        [JsonProperty("prj_status")]
        public int PrjStatus { get; set; }
    }
}
