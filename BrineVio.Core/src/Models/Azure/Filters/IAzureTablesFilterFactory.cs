/*
 * Declares a factory that builds an AzureTablesSyncFilter for one of four table model types. Each
 * overload takes that type's Azure Mobile Services sync table plus the shared filter values, and
 * the compile-time table type selects the overload.
 */
using Microsoft.WindowsAzure.MobileServices.Sync;

namespace BrineVio.Core.Models.Azure.Filters
{
    public interface IAzureTablesFilterFactory
    {
        AzureTablesSyncFilter<ProjectTableModel> GetAzureFilter(IMobileServiceSyncTable<ProjectTableModel> table, IAzureSyncFilterable filterData);

        AzureTablesSyncFilter<ProjectDataTableModel> GetAzureFilter(IMobileServiceSyncTable<ProjectDataTableModel> table, IAzureSyncFilterable filterData);

        AzureTablesSyncFilter<ProjectMeasurementDataTableModel> GetAzureFilter(IMobileServiceSyncTable<ProjectMeasurementDataTableModel> table, IAzureSyncFilterable filterData);

        AzureTablesSyncFilter<ProjectPictureTableModel> GetAzureFilter(IMobileServiceSyncTable<ProjectPictureTableModel> table, IAzureSyncFilterable filterData);
    }
}
