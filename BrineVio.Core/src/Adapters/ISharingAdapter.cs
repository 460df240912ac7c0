/*
 * Declares a contract that shares a data model by email, returning a bool asynchronously.
 */
using System.Threading.Tasks;
using BrineVio.Core.Models;

namespace BrineVio.Core.Adapters
{
    public interface ISharingAdapter
    {
        Task<bool> ShareEmail(SharingDataModel model);
    }
}
