/*
 * Builds a filter model from a list of project data items, then applies a filter model to a list
 * to get the filtered items. A default for showing preliminary remarks is exposed too.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using BrineVio.Core.Models.Projects;
using BrineVio.Core.ViewModels.Projects.ProjectData.Items;

namespace BrineVio.Core.ViewModels.Projects.ProjectData.Services
{
    public interface IProjectDataViewModelFilterService
    {
        bool ShowPreliminaryRemarksDefault { get; }

        Task<ProjectDataFilterModel> CreateDataFilterAsync(IList<ProjectDataListItemViewModelBase> projectsDataList);

        Task<IList<ProjectDataListItemViewModelBase>> PerformFilterAsync(IList<ProjectDataListItemViewModelBase> projectsDataList, ProjectDataFilterModel dataFilter);
    }
}
