/*
 * Checks the pull queries that AzureTablesFilterFactory builds for each table model. Each check
 * inserts six rows into a fresh local table, applies the factory's filter, and compares the query
 * id and the selected ids, written as "queryId:id,id". The filter comes from the app's settings,
 * either for the whole account or for one data id and number.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BrineVio.Core.Adapters;
using BrineVio.Core.Models.Azure;
using BrineVio.Core.Models.Azure.Filters;
using BrineVio.Tests.Support;
using Microsoft.WindowsAzure.MobileServices.Sync;
using Xunit;

namespace BrineVio.Tests.Azure
{
    /// <summary>
    /// The pull queries of the filter factory (query id and the rows each selects), run on the offline store.
    /// </summary>
    public class AzureTablesFilterFactoryTests
    {
        /// <summary>
        /// All tests share this factory; each call gets its table and filter as arguments.
        /// </summary>
        private static readonly AzureTablesFilterFactory Factory = new AzureTablesFilterFactory();

        // a: the stored user's account; b, c, d differ in user, customer number, domain; e, f: the account's rows of
        // another data id or number.
        private static T[] Rows<T>(Action<T, string, string> entry) where T : AzureTableModelBase, new()
        {
            // The tuple fields are id, user, customer number and domain, then the data id and
            // number passed to entry.
            return new[] { ("a", "u1", "4711", "DOM1", "D1", "10"), ("b", "u2", "4711", "DOM1", "D1", "10"),
                           ("c", "u1", "4712", "DOM1", "D1", "10"), ("d", "u1", "4711", "DOM2", "D1", "10"),
                           ("e", "u1", "4711", "DOM1", "D2", "10"), ("f", "u1", "4711", "DOM1", "D1", "11") }
                .Select(r =>
                {
                    var row = new T { Id = r.Item1, PrjMySeldenorUser = r.Item2, PrjKdnr = r.Item3, PrjDomain = r.Item4 };
                    entry(row, r.Item5, r.Item6);
                    return row;
                }).ToArray();
        }

        /// <summary>
        /// Rows go into the local store only, and the query runs there too. The ids are ordered so
        /// that the result does not depend on store order.
        /// </summary>
        private static async Task<string> SelectAsync<T>(AzureApp app, Func<IMobileServiceSyncTable<T>, AzureTablesSyncFilter<T>> filter,
            Action<T, string, string> entry = null) where T : AzureTableModelBase, new()
        {
            var table = await app.EasyTables.GetTableAsync<T>();
            // The default entry leaves tables without a data id or number untouched.
            foreach (var row in Rows(entry ?? ((t, id, nr) => { })))
            {
                await table.InsertAsync(row);
            }
            var f = filter(table);
            return f.QueryId + ":" + string.Join(",", (await f.Query.ToListAsync()).Select(r => r.Id).OrderBy(i => i));
        }

        private static void Measurement(ProjectMeasurementDataTableModel m, string id, string nr) => (m.ProjectDataGuid, m.FkNr) = (id, nr);

        private static void Picture(ProjectPictureTableModel p, string id, string nr) => (p.ProjectDataId, p.ProjectDataNr) = (id, nr);

        [Fact]
        public async Task GeneralFilterSelectsTheAccountsRowsOfEveryTable()
        {
            using (var app = new AzureApp())
            {
                // The account filter keeps a, e and f. Each of b, c and d differs in one account
                // field, and the data id and number of e and f are ignored.
                var all = app.Settings.GetAzureSyncFilter();
                Assert.Equal("project_u1_4711_DOM1:a,e,f", await SelectAsync<ProjectTableModel>(app, t => Factory.GetAzureFilter(t, all)));
                Assert.Equal("project_data_u1_4711_DOM1:a,e,f", await SelectAsync<ProjectDataTableModel>(app, t => Factory.GetAzureFilter(t, all)));
                Assert.Equal("project_ausmass_u1_4711_DOM1:a,e,f", await SelectAsync<ProjectMeasurementDataTableModel>(app, t => Factory.GetAzureFilter(t, all), Measurement));
                Assert.Equal("project_pictures_u1_4711_DOM1:a,e,f", await SelectAsync<ProjectPictureTableModel>(app, t => Factory.GetAzureFilter(t, all), Picture));
            }
        }

        [Fact]
        public async Task AusmassFilterNarrowsMeasurementsAndPicturesToOneEntryOnly()
        {
            using (var app = new AzureApp())
            {
                // With D1 and 10, the measurement and picture queries drop e (D2) and f (11) and
                // add _D1_10 to their ids. project_data ignores both values and keeps the account
                // query.
                var one = app.Settings.GetAzureSyncFilter("D1", "10");
                Assert.Equal("project_ausmass_u1_4711_DOM1_D1_10:a", await SelectAsync<ProjectMeasurementDataTableModel>(app, t => Factory.GetAzureFilter(t, one), Measurement));
                Assert.Equal("project_pictures_u1_4711_DOM1_D1_10:a", await SelectAsync<ProjectPictureTableModel>(app, t => Factory.GetAzureFilter(t, one), Picture));
                Assert.Equal("project_data_u1_4711_DOM1:a,e,f", await SelectAsync<ProjectDataTableModel>(app, t => Factory.GetAzureFilter(t, one)));
            }
        }
    }
}
