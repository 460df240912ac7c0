using System.Collections.Generic;
using System.Threading.Tasks;

using BrineVio.Core.Models.Azure;
using BrineVio.Core.ViewModels.Projects.ProjectData.Items;

namespace BrineVio.Core.ViewModels.Projects.ProjectData.Services
{
    public interface IProjectDataViewModelService
    {
        /// <summary>
        /// parentCommands is handed on so every item shares one command set. combineCells changes
        /// how the rows are built.
        /// </summary>
        Task<IList<ProjectDataListItemViewModelBase>> LoadProjectDataAsync(string prjKey, IProjectDataCommands parentCommands, bool combineCells);

        /// <summary>
        /// sectionNumber places the new view model within the list.
        /// </summary>
        Task<ProjectDataListItemViewModelBase> CreateViewModelAsync(ProjectDataTableModel model, IProjectDataCommands parentCommands, int sectionNumber);

        /// <summary>
        /// Immediate update is performed for edited item, additional operations will be performed in bulk.
        /// </summary>
        /// <param name="selectedItem">Edited item.</param>
        /// <param name="list">List of all items.</param>
        /// <returns>Operation task.</returns>
        Task UpdateViewModelAsync(ProjectDataListItemViewModelBase selectedItem, IList<ProjectDataListItemViewModelBase> list);
    }
}
