/*
 * For each synced table type, builds a query limited to one MySeldenorUser, KdNr and Domain,
 * paired with a query id string that names that query. Measurement and picture tables are narrowed
 * further to one project-data entry when the filter is an AusmassAzureSyncFilter. Any other filter
 * falls back to the three-field query. Each id starts with a per-table prefix and joins the filter
 * values with underscores, so the same values on different tables give different ids.
 */
namespace BrineVio.Core.Models.Azure.Filters
{
    using Microsoft.WindowsAzure.MobileServices;
    using Microsoft.WindowsAzure.MobileServices.Sync;

    public class AzureTablesFilterFactory : IAzureTablesFilterFactory
    {
        public AzureTablesSyncFilter<ProjectTableModel> GetAzureFilter(IMobileServiceSyncTable<ProjectTableModel> table, IAzureSyncFilterable filterData)
        {
            var query = table.Where(project => project.PrjMySeldenorUser == filterData.MySeldenorUser
                                               && project.PrjKdnr == filterData.KdNr
                                               && project.PrjDomain == filterData.Domain);
            // With MySeldenorUser u, KdNr 7 and Domain d this gives "project_u_7_d"; a null value
            // becomes an empty segment, as in "project__7_d".
            var queryId = $"project_{filterData.MySeldenorUser}_{filterData.KdNr}_{filterData.Domain}";

            return new AzureTablesSyncFilter<ProjectTableModel>(query, queryId);
        }

        public AzureTablesSyncFilter<ProjectDataTableModel> GetAzureFilter(IMobileServiceSyncTable<ProjectDataTableModel> table, IAzureSyncFilterable filterData)
        {
            var query = table.Where(pd => pd.PrjMySeldenorUser == filterData.MySeldenorUser
                                          && pd.PrjKdnr == filterData.KdNr
                                          && pd.PrjDomain == filterData.Domain);
            // The "project_data_" prefix keeps this id apart from the project table's id for the
            // same three values.
            var queryId = $"project_data_{filterData.MySeldenorUser}_{filterData.KdNr}_{filterData.Domain}";

            return new AzureTablesSyncFilter<ProjectDataTableModel>(query, queryId);
        }

        public AzureTablesSyncFilter<ProjectMeasurementDataTableModel> GetAzureFilter(IMobileServiceSyncTable<ProjectMeasurementDataTableModel> table, IAzureSyncFilterable filterData)
        {
            // The as cast yields null for any other filter type, and that null selects the
            // three-field branch below.
            var ausmassFilterData = filterData as AusmassAzureSyncFilter;
            var query = default(IMobileServiceTableQuery<ProjectMeasurementDataTableModel>);
            var queryId = default(string);

            if (ausmassFilterData is null)
            {
                query = table.Where(ausmass => ausmass.PrjMySeldenorUser == filterData.MySeldenorUser
                                               && ausmass.PrjKdnr == filterData.KdNr
                                               && ausmass.PrjDomain == filterData.Domain);
                queryId = $"project_ausmass_{filterData.MySeldenorUser}_{filterData.KdNr}_{filterData.Domain}";
            }
            else
            {
                // The last two conditions match ProjectDataGuid against the filter's ProjectDataId
                // and FkNr against its ProjectDataNr.
                query = table.Where(ausmass => ausmass.PrjMySeldenorUser == filterData.MySeldenorUser
                                               && ausmass.PrjKdnr == filterData.KdNr
                                               && ausmass.PrjDomain == filterData.Domain
                                               && ausmass.ProjectDataGuid == ausmassFilterData.ProjectDataId
                                               && ausmass.FkNr == ausmassFilterData.ProjectDataNr);
                // Appends the id and number, for example "project_ausmass_u_7_d_i_n", so the
                // narrowed query's id differs from the three-field one for the same user.
                queryId = $"project_ausmass_{ausmassFilterData.MySeldenorUser}_{ausmassFilterData.KdNr}_{ausmassFilterData.Domain}_{ausmassFilterData.ProjectDataId}_{ausmassFilterData.ProjectDataNr}";
            }

            return new AzureTablesSyncFilter<ProjectMeasurementDataTableModel>(query, queryId);
        }

        public AzureTablesSyncFilter<ProjectPictureTableModel> GetAzureFilter(IMobileServiceSyncTable<ProjectPictureTableModel> table, IAzureSyncFilterable filterData)
        {
            var ausmassFilterData = filterData as AusmassAzureSyncFilter;
            var query = default(IMobileServiceTableQuery<ProjectPictureTableModel>);
            var queryId = default(string);

            if (ausmassFilterData is null)
            {
                query = table.Where(pd => pd.PrjMySeldenorUser == filterData.MySeldenorUser
                                          && pd.PrjKdnr == filterData.KdNr
                                          && pd.PrjDomain == filterData.Domain);
                queryId = $"project_pictures_{filterData.MySeldenorUser}_{filterData.KdNr}_{filterData.Domain}";
            }
            else
            {
                // Pictures match their own ProjectDataId and ProjectDataNr columns, unlike the
                // measurement table's ProjectDataGuid and FkNr.
                query = table.Where(pd => pd.PrjMySeldenorUser == ausmassFilterData.MySeldenorUser
                                          && pd.PrjKdnr == ausmassFilterData.KdNr
                                          && pd.PrjDomain == ausmassFilterData.Domain
                                          && pd.ProjectDataId == ausmassFilterData.ProjectDataId
                                          && pd.ProjectDataNr == ausmassFilterData.ProjectDataNr);
                queryId = $"project_pictures_{ausmassFilterData.MySeldenorUser}_{ausmassFilterData.KdNr}_{ausmassFilterData.Domain}_{ausmassFilterData.ProjectDataId}_{ausmassFilterData.ProjectDataNr}";
            }

            return new AzureTablesSyncFilter<ProjectPictureTableModel>(query, queryId);
        }
    }
}
