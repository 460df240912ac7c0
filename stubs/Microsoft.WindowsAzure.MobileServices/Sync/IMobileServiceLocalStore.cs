// Stand-in for the Azure Mobile Apps client (not served): the local store the sync context keeps its
// tables, its operation queue and its incremental pull state in. Rows are JSON objects keyed by "id".
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Microsoft.WindowsAzure.MobileServices.Sync
{
    public interface IMobileServiceLocalStore : IDisposable
    {
        /// <summary>Declares a table by name; the sync context declares its own tables this way.</summary>
        void DefineTable(string tableName);

        Task InitializeAsync();

        Task<JObject> LookupAsync(string tableName, string id);

        Task<IList<JObject>> ReadAsync(string tableName);

        Task<long> CountAsync(string tableName);

        Task UpsertAsync(string tableName, JObject item);

        Task DeleteAsync(string tableName, string id);

        Task DeleteAllAsync(string tableName);
    }
}
