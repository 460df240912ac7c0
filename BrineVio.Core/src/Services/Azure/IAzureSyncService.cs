/*
 * Declares a picture and table sync contract that raises property-change events and reports a
 * pending-operation count; picture sync can be narrowed by optional project keys, and table sync
 * covers the given types.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;

using BrineVio.Core.Models.Azure;
using BrineVio.Core.Models.Azure.Filters;

namespace BrineVio.Core.Services.Azure
{
    public interface IAzureSyncService : INotifyPropertyChanged
    {
        bool IsSyncRunning { get; }

        Task<long> GetPendingOperationsAsync();

        Task<AzureSyncResult> SyncPicturesAsync(IAzureSyncFilterable filterData);

        Task<AzureSyncResult> SyncPicturesAsync(IAzureSyncFilterable filterData, string projectDataNr);

        /// <summary>
        /// Each picture overload adds one more key to narrow the sync, and every sync returns an
        /// AzureSyncResult.
        /// </summary>
        Task<AzureSyncResult> SyncPicturesAsync(IAzureSyncFilterable filterData, string projectDataNr, string projectDataId);

        Task<AzureSyncResult> SyncTablesAsync(IAzureSyncFilterable filterData, params Type[] tableTypes);
    }
}
