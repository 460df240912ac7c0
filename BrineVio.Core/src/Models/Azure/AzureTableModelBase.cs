/*
 * Holds the columns that every synced table row shares, with JsonProperty giving the exact
 * lowercase or underscored names used in the JSON.
 */
using System;
using Newtonsoft.Json;

namespace BrineVio.Core.Models.Azure
{

  public abstract class AzureTableModelBase
  {

    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("createdAt")]
    public DateTime CreatedAt { get; set; }

    [JsonProperty("updatedAt")]
    public DateTime UpdateAt { get; set; }

    [JsonProperty("deleted")]
    public bool Deleted { get; set; }

    [JsonProperty("prj_mysorbauser")]
    public string PrjMySeldenorUser { get; set; }

    [JsonProperty("prj_kdnr")]
    public string PrjKdnr { get; set; }

    [JsonProperty("prj_domain")]
    public string PrjDomain { get; set; }
  }
}
