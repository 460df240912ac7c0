/*
 * Maps rows of the project_ausmass table on top of the shared base columns. Each row is one
 * measured quantity with its formula text and four Gliederung columns.
 */
using System;
using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json;

namespace BrineVio.Core.Models.Azure
{
  [DataTable("project_ausmass")]
  public class ProjectMeasurementDataTableModel : AzureTableModelBase
  {
    [JsonProperty("fk_prj_key")]
    public string FkPrjKey { get; set; }

    [JsonProperty("fk_nr")]
    public string FkNr { get; set; }

    [JsonProperty("text")]
    public string Text { get; set; }

    /// <summary>
    /// Menge, the two dates and Synced are non-nullable. An absent JSON value therefore leaves 0,
    /// DateTime.MinValue or false instead of null.
    /// </summary>
    [JsonProperty("menge")]
    public decimal Menge { get; set; }

    [JsonProperty("sync_date")]
    public DateTime SyncDate { get; set; }

    [JsonProperty("synced")]
    public bool Synced { get; set; }

    [JsonProperty("saved_date")]
    public DateTime SavedDate { get; set; }

    [JsonProperty("formel")]
    public string Formel { get; set; }

    [JsonProperty("gliederung1")]
    public string Gliederung1 { get; set; }

    [JsonProperty("gliederung2")]
    public string Gliederung2 { get; set; }

    [JsonProperty("gliederung3")]
    public string Gliederung3 { get; set; }

    [JsonProperty("gliederung4")]
    public string Gliederung4 { get; set; }

    [JsonProperty("project_data_guid")]
    public string ProjectDataGuid { get; set; }
  }
}
