/*
 * Filter settings for the project data list: one toggle per Gliederung plus two switches. The
 * toggle list is stored as passed and is not checked for null.
 */
using System.Collections.Generic;

namespace BrineVio.Core.Models.Projects
{

  public class ProjectDataFilterModel
  {
    public bool IsPreliminarySelected { get; }
    public bool IncludeAdvanceMeasurements { get; }
    public IList<ProjectDataGliederungFilterModel> GliederungFilter { get; }

    public ProjectDataFilterModel(
      IList<ProjectDataGliederungFilterModel> gliederungFilter,
      bool isPreliminarySelected,
      bool includeAdvanceMeasurements
    )
    {
      GliederungFilter = gliederungFilter;
      IsPreliminarySelected = isPreliminarySelected;
      IncludeAdvanceMeasurements = includeAdvanceMeasurements;
    }
  }
}
