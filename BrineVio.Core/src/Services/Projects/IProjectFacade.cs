/*
 * Deletes all data of one project by key and reports an AzureSyncResult.
 */
using System.Threading.Tasks;

using BrineVio.Core.Models.Azure;

namespace BrineVio.Core.Services.Projects
{
    public interface IProjectFacade
    {
        Task<AzureSyncResult> DeleteAllProjectDataAsync(string prjKey);
    }
}
