/*
 * Shape of one speech recognition JSON result.
 */
using Newtonsoft.Json;

namespace BrineVio.Core.Models.CognitiveApi
{
  [JsonObject("result")]
  public class SpeechResultModel
  {
    [JsonProperty("RecognitionStatus")]
    public string RecognitionStatus { get; set; }
    [JsonProperty("DisplayText")]
    public string DisplayText { get; set; }
    [JsonProperty("Offset")]
    public int Offset { get; set; }
    [JsonProperty("Duration")]
    public int Duration { get; set; }

    /// <summary>
    /// True only for the exact, case-sensitive status "Success", and JsonIgnore keeps it out of
    /// serialized output.
    /// </summary>
    [JsonIgnore]
    public bool IsSuccess => RecognitionStatus == "Success";
  }
}
