/*
 * Builds a Gliederung filter model from a flat list of project data view models, and applies such
 * a filter to produce a new filtered list. CreateDataFilterAsync collects the distinct non-empty
 * values at each of the first four Gliederungs positions of the Gliederung items.
 * PerformFilterAsync walks the list once with a single index that each private helper advances by
 * ref, choosing a helper by item type: multi items, summary sections (a head plus the Gliederung
 * items after it), and all other items. Toggled Gliederung entries narrow the result, and the
 * preliminary-remark and advance-measurement flags fall back to the defaults when no filter is
 * given.
 */
using BrineVio.Core.Models.Azure;
using BrineVio.Core.Models.Projects;
using BrineVio.Core.ViewModels.Projects.ProjectData.Items;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BrineVio.Core.ViewModels.Projects.ProjectData.Services
{
    /// <summary>
    /// The <see cref="IProjectDataViewModelFilterService"/> interface implementation
    /// </summary>
    public class ProjectDataViewModelFilterService : IProjectDataViewModelFilterService
    {
        #region IProjectDataViewModelFilterService

        /// <summary>
        /// Serve as 'ShowPreliminaryRemark' property setter
        /// </summary>
        public bool ShowPreliminaryRemarksDefault => true;

        /// <summary>
        /// Serve as 'IncludeAdvanceMeasurements' property setter
        /// </summary>
        public bool IncludeAdvanceMeasurementsDefault => true;

        /// <summary>
        /// Create the filter using 'projectDataList'
        /// </summary>
        /// <param name="projectsDataList">projects data list</param>
        /// <returns>project data filter model</returns>
        public Task<ProjectDataFilterModel> CreateDataFilterAsync(IList<ProjectDataListItemViewModelBase> projectsDataList)
        {
            // The work runs on the thread pool, so callers await it without blocking their own
            // thread.
            return Task.Run(() =>
            {
                // Only Gliederung items supply filter values; items of any other type are ignored
                // here.
                List<ProjectDataGliederungListItemViewModel> gliederungItems =
                    projectsDataList.OfType<ProjectDataGliederungListItemViewModel>().ToList();
                // The capacity is an upper bound of one value per item per position; Distinct
                // usually yields fewer.
                List<ProjectDataGliederungFilterModel> gliederungs =
                    new List<ProjectDataGliederungFilterModel>(gliederungItems.Count * 4);
                // The lambdas capture the loop variable, which is shared across iterations, so the
                // deferred query must be enumerated within the same iteration. AddRange does that
                // before index changes.
                for (int index = 0; index < 4; index++)
                {
                    // Distinct keeps the first occurrence in order, so the output stays sorted:
                    // values "B", "A", "B", "" become "A", "B".
                    IEnumerable<string> glieders = gliederungItems.
                        Select(item => item.Gliederungs[index]).
                        Where(gliederung => !string.IsNullOrEmpty(gliederung)).
                        OrderBy(gliederung => gliederung).
                        Distinct();
                    // Entries are appended position by position, so all values of position 0 come
                    // before those of position 1, and so on.
                    gliederungs.AddRange(glieders.Select(gliederung => new ProjectDataGliederungFilterModel(
                        gliederung, index, false)));
                }
                return new ProjectDataFilterModel(
                    gliederungs, ShowPreliminaryRemarksDefault, IncludeAdvanceMeasurementsDefault);
            });
        }

        /// <summary>
        /// Perform the filtering on the <see cref="projectsDataList"/> by using the <see cref="dataFilter"/> value
        /// </summary>
        /// <param name="projectsDataList">projects data list</param>
        /// <param name="dataFilter">data filter</param>
        /// <returns>filtered list</returns>
        public Task<IList<ProjectDataListItemViewModelBase>> PerformFilterAsync(
            IList<ProjectDataListItemViewModelBase> projectsDataList, ProjectDataFilterModel dataFilter)
        {
            return Task.Run<IList<ProjectDataListItemViewModelBase>>(() =>
            {
                // This is true only when at least one entry is toggled; a null filter or a null
                // entry list gives false.
                bool hasGliederungFilter = dataFilter?.GliederungFilter?.Any(gf => gf.IsToggled) == true;
                // With no filter object, both flags use the defaults, which are true.
                bool isPreliminarySelected = dataFilter?.IsPreliminarySelected ?? ShowPreliminaryRemarksDefault;
                bool includeAdvancePayment = dataFilter?.IncludeAdvanceMeasurements ?? IncludeAdvanceMeasurementsDefault;
                // This is null when no filter is passed, otherwise it holds only the toggled
                // entries, possibly none.
                ProjectDataGliederungFilterModel[] gliederungs = dataFilter?.
                    GliederungFilter.Where(gf => gf.IsToggled).ToArray();

                // The query is deferred and enumerated twice below, so SatisfiesGliederungFilter
                // runs again for each pass.
                IEnumerable<ProjectDataGliederungListItemViewModel> gliederungItems = projectsDataList.OfType<ProjectDataGliederungListItemViewModel>().
                    Where(gm => gm.SatisfiesGliederungFilter(gliederungs));
                // Non-numeric HPos values become null and are dropped by OfType<int>: "10", "x",
                // "10" give [10].
                int[] allowedHposGroups = gliederungItems.Select(gm => {
                    if (int.TryParse(gm.Model.HPos, out int value))
                    {
                        return value;
                    }
                    return (int?)null;
                }).OfType<int>().Distinct().ToArray();
                // UPos is treated the same way as HPos, giving a separate set of allowed groups.
                int[] allowedUposGroups = gliederungItems.Select(gm => {
                    if (int.TryParse(gm.Model.UPos, out int value))
                    {
                        return value;
                    }
                    return (int?)null;
                }).OfType<int>().Distinct().ToArray();

                // A new list is returned, but FilterMultiItem may still change the
                // IncludePreliminaryRemarks property of the shared item objects.
                List<ProjectDataListItemViewModelBase> filteredList = new List<ProjectDataListItemViewModelBase>();
                // The header has no increment. Each helper moves index forward by at least one, by
                // one item or a whole section, so the loop ends.
                for (int index = 0; index < projectsDataList.Count;)
                {
                    ProjectDataListItemViewModelBase item = projectsDataList[index];
                    if (item is ProjectDataMultiListItemViewModel)
                    {
                        filteredList.AddRange(FilterMultiItem(projectsDataList,
                            isPreliminarySelected, hasGliederungFilter, allowedHposGroups, allowedUposGroups, ref index));
                    }
                    else if (item is ProjectDataSummaryListItemViewModel)
                    {
                        filteredList.AddRange(FilterSummarySection(projectsDataList,
                            isPreliminarySelected, hasGliederungFilter, gliederungs, ref index));
                    }
                    else
                    {
                        // Every other item lands here, including Gliederung items that are not
                        // part of a summary section.
                        filteredList.AddRange(FilterDefaultItem(projectsDataList, isPreliminarySelected,
                            includeAdvancePayment, hasGliederungFilter, gliederungs, ref index));
                    }
                }
                return filteredList;
            });
        }
        #endregion

        #region private

        /// <summary>
        /// Filter the 'multi-item' typed list item by <see cref="dataFilter"/> values
        /// </summary>
        /// <param name="projectsDataList">projects data list</param>
        /// <param name="includePreliminary">include preliminary remark</param>
        /// <param name="hasGliederungFilter">filter by Gliederung</param>
        /// <param name="allowedHposGroups">filter item by allowed Hpos values</param>
        /// <param name="allowedUposGroups">filter item by allowed Upos values</param>
        /// <param name="shift">the shift index (item index) in the <see cref="projectsDataList"/></param>
        /// <returns>filtered list item</returns>
        private IEnumerable<ProjectDataListItemViewModelBase> FilterMultiItem(
            IList<ProjectDataListItemViewModelBase> projectsDataList, bool includePreliminary,
            bool hasGliederungFilter, int[] allowedHposGroups, int[] allowedUposGroups, ref int shift)
        {
            // This helper consumes exactly one item.
            ProjectDataMultiListItemViewModel item =
                (ProjectDataMultiListItemViewModel)projectsDataList[shift++];
            // With a Gliederung filter, the item stays only if its HPos or UPos matches a group
            // taken from a matching Gliederung item.
            if (!hasGliederungFilter || 
                item.SatisfiesHPosFilter(allowedHposGroups) || item.SatisfiesUPosFilter(allowedUposGroups))
            {
                // The flag is written to the shared view model before the preliminary check, so
                // its display follows the current setting.
                item.IncludePreliminaryRemarks = includePreliminary;
                // Preliminary remarks are dropped only when the flag is off.
                if (includePreliminary || !item.IsPreliminaryRemark)
                {
                    return new ProjectDataMultiListItemViewModel[] { item };
                }
            }
            return Enumerable.Empty<ProjectDataListItemViewModelBase>();
        }

        /// <summary>
        /// Filter the default typed list item (without any sub-items) by <see cref="dataFilter"/> values
        /// </summary>
        /// <param name="projectsDataList">projects data list</param>
        /// <param name="includePreliminary">include preliminary remark</param>
        /// <param name="includeAdvancePayment">include advance payment</param>
        /// <param name="hasGliederungFilter">filter by Gliederung</param>
        /// <param name="gliederungs">Gliederungs filter</param>
        /// <param name="shift">the shift index (item index) in the <see cref="projectsDataList"/></param>
        /// <returns>filtered list item</returns>
        private IEnumerable<ProjectDataListItemViewModelBase> FilterDefaultItem(
            IList<ProjectDataListItemViewModelBase> projectsDataList, bool includePreliminary,
            bool includeAdvancePayment, bool hasGliederungFilter,
            ProjectDataGliederungFilterModel[] gliederungs, ref int shift)
        {
            // This helper consumes exactly one item.
            ProjectDataListItemViewModelBase item = projectsDataList[shift++];
            // While a Gliederung filter is active, only Gliederung titles can survive, and the
            // preliminary and advance flags are not applied.
            if (hasGliederungFilter)
            {
                if (item.Model.IsGliederungTitle())
                {
                    // The scan looks ahead without moving shift, so the items after the title are
                    // still processed on their own later. The title is kept if any Gliederung item
                    // before the next title matches the filter.
                    for (int innerShift = shift; innerShift < projectsDataList.Count; innerShift++)
                    {
                        ProjectDataListItemViewModelBase innerItem = projectsDataList[innerShift];
                        if (innerItem.Model.IsGliederungTitle())
                        {
                            break;
                        }
                        else if (innerItem is ProjectDataGliederungListItemViewModel gliederungItem &&
                            gliederungItem.SatisfiesGliederungFilter(gliederungs))
                        {
                            return new ProjectDataListItemViewModelBase[] { item };
                        }
                    }
                }
            }
            else
            {
                bool satisfiesPreliminary = includePreliminary || !item.IsPreliminaryRemark;
                // When advance measurements are excluded, the item stays only if Soll or Ist is
                // non-zero. For example, Soll 0 with Ist 0 is dropped, while Soll 0 with Ist 5 is
                // kept.
                bool satisfiesAdvancePayment = includeAdvancePayment ||
                    item.Soll != 0m || item.Ist != 0m;
                if (satisfiesPreliminary && satisfiesAdvancePayment)
                {
                    return new ProjectDataListItemViewModelBase[] { item };
                }
            }
            return Enumerable.Empty<ProjectDataListItemViewModelBase>();
        }

        /// <summary>
        /// Filter the 'summary' typed section by <see cref="dataFilter"/> values
        /// </summary>
        /// <param name="projectsDataList">projects data list</param>
        /// <param name="includePreliminary">include preliminary remark</param>
        /// <param name="hasGliederungFilter">filter by Gliederung</param>
        /// <param name="gliederungs">Gliederungs filter</param>
        /// <param name="shift">the shift index (item index) in the <see cref="projectsDataList"/></param>
        /// <returns>filtered list item</returns>
        private IEnumerable<ProjectDataListItemViewModelBase> FilterSummarySection(
            IList<ProjectDataListItemViewModelBase> projectsDataList, bool includePreliminary,
            bool hasGliederungFilter, ProjectDataGliederungFilterModel[] gliederungs, ref int shift)
        {
            // The head is read without advancing the index; shift is set past the whole section
            // before returning.
            ProjectDataSummaryListItemViewModel summaryHead =
                (ProjectDataSummaryListItemViewModel)projectsDataList[shift];
            // A preliminary head with the flag off drops the entire section, including its
            // following items.
            if (summaryHead.IsPreliminaryRemark && !includePreliminary)
            {
                // Skipping stops at the first item that is not a ProjectDataListItemViewModel, and
                // shift is left there for the main loop.
                int skipShift = shift + 1;
                for (; skipShift < projectsDataList.Count; skipShift++)
                {
                    if (projectsDataList[skipShift] is ProjectDataListItemViewModel)
                    {
                        continue;
                    }
                    else // item is not 'ProjectDataListItemViewModel'
                    {
                        break;
                    }
                }
                shift = skipShift;
                return Enumerable.Empty<ProjectDataListItemViewModelBase>();
            }
            List<ProjectDataListItemViewModelBase> filteredSectionItems =
                new List<ProjectDataListItemViewModelBase>();
            // The section is the run of Gliederung items after the head; the first other item ends
            // it and is not consumed.
            int innerShift = shift + 1;
            for (; innerShift < projectsDataList.Count; innerShift++)
            {
                if (projectsDataList[innerShift] is ProjectDataGliederungListItemViewModel gliederungItem)
                {
                    bool satisfiesPreliminaryRemark = includePreliminary || !gliederungItem.IsPreliminaryRemark;
                    if (satisfiesPreliminaryRemark)
                    {
                        if (hasGliederungFilter)
                        {
                            if (gliederungItem.SatisfiesGliederungFilter(gliederungs))
                            {
                                filteredSectionItems.Add(gliederungItem);
                            }
                        }
                        else
                        {
                            filteredSectionItems.Add(gliederungItem);
                        }
                    }
                }
                else  // item is not the 'ProjectDataGliederungListItemViewModel' item
                {
                    break;
                }
            }
            // shift now points at the first item outside the section, or at Count.
            shift = innerShift;
            // Suppose the list is head, G1 (preliminary), G2, X, the flag is off and there is no
            // Gliederung filter. Then head and G2 are returned and the main loop continues at X.
            if (filteredSectionItems.Any())
            {
                // return 'Summary Head item'
                return Enumerable.Repeat(summaryHead, 1).Concat(filteredSectionItems);
            }
            // With no Gliederung filter, the head is kept even when all its children were dropped;
            // with a filter and no matching child, the whole section disappears.
            if (!hasGliederungFilter)
            {
                // no filtering is applied
                return Enumerable.Repeat(summaryHead, 1);
            }
            return Enumerable.Empty<ProjectDataListItemViewModelBase>();
        }
        #endregion
    }
}
