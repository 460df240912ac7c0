/*
 * Maps rows of the project_pictures table: a picture file name linked to a project by id and key,
 * and to a project data entry by id and Nr, with its sync flag and time.
 */
using System;
using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json;

namespace BrineVio.Core.Models.Azure
{
  [DataTable("project_pictures")]
  public class ProjectPictureTableModel : AzureTableModelBase
  {
    [JsonProperty("synced")]
    public bool Synced { get; set; }

    [JsonProperty("synced_date")]
    public DateTime SyncedDate { get; set; }

    [JsonProperty("project_data_id")]
    public string ProjectDataId { get; set; }

    [JsonProperty("project_data_nr")]
    public string ProjectDataNr { get; set; }

    [JsonProperty("project_id")]
    public string ProjectId { get; set; }

    [JsonProperty("project_prj_key")]
    public string ProjectPrjKey { get; set; }

    [JsonProperty("filename")]
    public string FileName { get; set; }
  }
}
