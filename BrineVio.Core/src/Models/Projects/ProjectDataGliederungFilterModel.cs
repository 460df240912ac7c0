/*
 * One toggle in the Gliederung filter.
 */
using System;

namespace BrineVio.Core.Models.Projects
{

  public class ProjectDataGliederungFilterModel
  {
    public string Title { get; }
    public int GliederungIndex { get; }
    public bool IsToggled { get; }

    /// <summary>
    /// The index must be between 0 and 3 inclusive, so -1 or 4 throws ArgumentException. Title is
    /// not checked.
    /// </summary>
    public ProjectDataGliederungFilterModel(string title, int gliederungIndex, bool isToggled)
    {
      if (gliederungIndex < 0 || gliederungIndex > 3)
      {
        throw new ArgumentException("Must be in the range [0;3]", nameof(gliederungIndex));
      }
      Title = title;
      GliederungIndex = gliederungIndex;
      IsToggled = isToggled;
    }
  }

}
