/*
 * Maps rows of the project_data table and adds extension predicates for them. The predicates
 * classify a row by its Co code, HPos and Text, decide whether the following row merges into it,
 * and pick a measurement mode from EinH. All Co checks are exact, case-sensitive string
 * comparisons, so a null or lowercase Co matches none of them. The helpers only read the row and
 * never change it.
 */
using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json;
using BrineVio.Core.Helpers;
using BrineVio.Core.Models.Projects.MeasurementData;

namespace BrineVio.Core.Models.Azure
{
  [DataTable("project_data")]
  public class ProjectDataTableModel : AzureTableModelBase
  {
    [JsonProperty("fk_prj_key")]
    public string FkPrjKey { get; set; }

    [JsonProperty("hpos")]
    public string HPos { get; set; }

    [JsonProperty("upos")]
    public string UPos { get; set; }

    [JsonProperty("text")]
    public string Text { get; set; }

    [JsonProperty("einh")]
    public string EinH { get; set; }

    /// <summary>
    /// Soll, Ist and Diff are nullable, so a missing JSON value stays null instead of becoming 0,
    /// and HasMeasurementDataValue depends on that difference.
    /// </summary>
    [JsonProperty("soll")]
    public decimal? Soll { get; set; }

    [JsonProperty("ist")]
    public decimal? Ist { get; set; }

    [JsonProperty("diff")]
    public decimal? Diff { get; set; }

    [JsonProperty("co")]
    public string Co { get; set; }

    [JsonProperty("nr")]
    public string Nr { get; set; }

    [JsonProperty("objkey")]
    public string ObjKey { get; set; }

    [JsonProperty("gliederung1")]
    public string Gliederung1 { get; set; }

    [JsonProperty("gliederung2")]
    public string Gliederung2 { get; set; }

    [JsonProperty("gliederung3")]
    public string Gliederung3 { get; set; }

    [JsonProperty("gliederung4")]
    public string Gliederung4 { get; set; }
  }

  public static class ProjectDataTableModelExtensions
  {
    /// <summary>
    /// The characters IsSeparator tests, one at a time.
    /// </summary>
    static readonly char[] SeparatorSymbols = new[] { '*', '-' };

    /// <summary>
    /// True when any of the four Gliederung columns holds a non-empty string; null and "" both
    /// count as absent.
    /// </summary>
    public static bool HasGliederungValue(this ProjectDataTableModel model)
    {
      return !string.IsNullOrEmpty(model.Gliederung1)
          || !string.IsNullOrEmpty(model.Gliederung2)
          || !string.IsNullOrEmpty(model.Gliederung3)
          || !string.IsNullOrEmpty(model.Gliederung4);
    }

    public static bool IsKTM(this ProjectDataTableModel model)
    {
      return model.Co == "K" || model.Co == "T" || model.Co == "M";
    }

    public static bool IsKTMJ(this ProjectDataTableModel model)
    {
      return model.Co == "K" || model.Co == "T" || model.Co == "M" || model.Co == "J";
    }

    public static bool IsKM(this ProjectDataTableModel model)
    {
      return model.Co == "K" || model.Co == "M";
    }

    public static bool IsT(this ProjectDataTableModel model)
    {
      return model.Co == "T";
    }

    public static bool IsM(this ProjectDataTableModel model)
    {
      return model.Co == "M";
    }

    public static bool IsGliederungTitle(this ProjectDataTableModel model)
    {
      return model.Co == "M" || model.Co == "U";
    }

    public static bool IsHUD(this ProjectDataTableModel model)
    {
      return model.Co == "H" || model.Co == "U" || model.Co == "D";
    }

    /// <summary>
    /// pd must not be null, but nextPd may be. Returns true when nextPd exists, has a Gliederung
    /// value, and either shares pd's Nr or matches pd on HPos, UPos and Text all together. Example:
    /// Nr "1" against "2" with equal HPos, UPos and Text still combines, while the same Nr with no
    /// Gliederung in nextPd does not.
    /// </summary>
    public static bool ShouldBeCombinedWith(this ProjectDataTableModel pd, ProjectDataTableModel nextPd)
    {
      if (nextPd == null)
      {
        return false;
      }

      if (!nextPd.HasGliederungValue())
      {
        return false;
      }

      if (nextPd.Nr != pd.Nr)
      {
        if (nextPd.HPos != pd.HPos || nextPd.UPos != pd.UPos || nextPd.Text != pd.Text)
        {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Any HPos that starts with '0' qualifies, such as "012" or "000". A null or empty HPos
    /// returns false before the string is indexed.
    /// </summary>
    public static bool IsPreliminaryRemark(this ProjectDataTableModel pd)
    {
      return !string.IsNullOrEmpty(pd.HPos) && pd.HPos[0] == '0';
    }

    /// <summary>
    /// Stricter than IsPreliminaryRemark: only the exact string "000" matches, so "00" and "0000"
    /// give false.
    /// </summary>
    public static bool IsZeroHPos(this ProjectDataTableModel pd)
    {
      return pd.HPos == "000";
    }

    /// <summary>
    /// A null or empty Text is never a separator. Otherwise the result is true as soon as
    /// IsOnlyOneChar accepts '*' or, failing that, '-'.
    /// </summary>
    public static bool IsSeparator(this ProjectDataTableModel pd)
    {
      if (string.IsNullOrEmpty(pd.Text))
      {
        return false;
      }

      foreach (var symbol in SeparatorSymbols)
      {
        if (pd.Text.IsOnlyOneChar(symbol))
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// The ?. operator makes a null row yield Default. Matching is exact, so "M2" and "m2 " also
    /// fall through to Default.
    /// </summary>
    public static MeasurementDataCreatorMode GetMeasurementDataCreatorMode(this ProjectDataTableModel self)
    {
      var einh = self?.EinH;

      switch (einh)
      {
        case "m2":
          return MeasurementDataCreatorMode.M2;
        case "m3":
          return MeasurementDataCreatorMode.M3;
        default:
          return MeasurementDataCreatorMode.Default;
      }
    }

    /// <summary>
    /// Returns true when Soll or Ist is non-zero; otherwise a present Diff decides on its own.
    /// Example: Soll 0, Ist null, Diff 0 gives false, and Soll null, Ist null, Diff -1.5 gives
    /// true. A null row gives false.
    /// </summary>
    public static bool HasMeasurementDataValue(this ProjectDataTableModel self)
    {
      if (self == null)
      {
        return false;
      }

      if (self.Soll.HasValue && self.Soll.Value != 0)
      {
        return true;
      }

      if (self.Ist.HasValue && self.Ist.Value != 0)
      {
        return true;
      }

      if (self.Diff.HasValue)
      {
        return self.Diff.Value != 0;
      }

      return false;
    }
  }
}
