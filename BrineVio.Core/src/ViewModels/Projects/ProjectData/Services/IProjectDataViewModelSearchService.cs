/*
 * Searches project data items by a text filter and returns a list of ints, alongside a minimal
 * search length.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using BrineVio.Core.ViewModels.Projects.ProjectData.Items;

namespace BrineVio.Core.ViewModels.Projects.ProjectData.Services
{
    public interface IProjectDataViewModelSearchService
    {
        int MinimalTextSearchLength { get; }

        Task<IList<int>> PerformTextSearchAsync(IList<ProjectDataListItemViewModelBase> list, string filter);
    }
}
