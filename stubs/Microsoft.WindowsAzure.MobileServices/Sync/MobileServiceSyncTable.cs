// Stand-in for the Azure Mobile Apps client (not served): a table of the offline store. Writes go to
// the local store and into the sync context's operation queue; reads are queries over the local rows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Microsoft.WindowsAzure.MobileServices.Sync
{
    public interface IMobileServiceSyncTable<T>
    {
        IMobileServiceTableQuery<T> CreateQuery();

        IMobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate);

        /// <summary>Sets the instance's id when it has none.</summary>
        Task InsertAsync(T instance);

        Task UpdateAsync(T instance);

        Task DeleteAsync(T instance);

        /// <summary>
        /// Brings the server rows matching the query into the local store. With a query id the pull
        /// is incremental: it asks only for rows updated since the newest one seen for that id.
        /// </summary>
        Task PullAsync<U>(string queryId, IMobileServiceTableQuery<U> query, PullOptions pullOptions = null, CancellationToken cancellationToken = default);

        /// <summary>
        /// Removes local rows (those matching the query, or all) and forgets the incremental state
        /// (of the query id, or of the whole table). Refuses while the table has pending operations
        /// unless force is set, which discards them.
        /// </summary>
        Task PurgeAsync(string queryId = null, IMobileServiceTableQuery<T> query = null, bool force = false, CancellationToken cancellationToken = default);
    }

    public sealed class PullOptions
    {
        public int MaxPageSize { get; set; } = 50;
    }

    internal sealed class MobileServiceSyncTable<T> : IMobileServiceSyncTable<T>, IQuerySource
    {
        private readonly MobileServiceSyncContext _context;
        private readonly EnumerableQuery<T> _placeholder = new EnumerableQuery<T>(new T[0]);

        public MobileServiceSyncTable(MobileServiceClient client, MobileServiceSyncContext context)
        {
            MobileServiceClient = client;
            _context = context;
            TableName = MobileServiceClient.GetTableName(typeof(T));
            Root = (ConstantExpression)((IQueryable)_placeholder).Expression;
        }

        public string TableName { get; }

        public MobileServiceClient MobileServiceClient { get; }

        #region IQuerySource

        MobileServiceClient IQuerySource.Client => MobileServiceClient;

        public ConstantExpression Root { get; }

        async Task<IQueryable> IQuerySource.ReadRowsAsync()
        {
            var rows = await _context.ReadAsync(TableName);
            return new EnumerableQuery<T>(rows.Select(r => r.ToObject<T>(MobileServiceClient.Serializer)).ToList());
        }

        #endregion IQuerySource

        public IMobileServiceTableQuery<T> CreateQuery()
        {
            return new MobileServiceTableQuery<T>(this, _placeholder);
        }

        public IMobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate)
        {
            return CreateQuery().Where(predicate);
        }

        public Task InsertAsync(T instance)
        {
            var item = ToJson(instance);
            if (string.IsNullOrEmpty((string)item["id"]))
            {
                var id = Guid.NewGuid().ToString();
                item["id"] = id;
                IdProperty().ValueProvider.SetValue(instance, id);
            }
            return _context.InsertAsync(TableName, item);
        }

        public Task UpdateAsync(T instance)
        {
            return _context.UpdateAsync(TableName, RequireId(ToJson(instance)));
        }

        public Task DeleteAsync(T instance)
        {
            return _context.DeleteAsync(TableName, RequireId(ToJson(instance)));
        }

        public Task PullAsync<U>(string queryId, IMobileServiceTableQuery<U> query, PullOptions pullOptions = null, CancellationToken cancellationToken = default)
        {
            var filter = query == null ? null : ((MobileServiceTableQuery<U>)query).GetODataFilter();
            return _context.PullAsync(TableName, queryId, filter, pullOptions, cancellationToken);
        }

        public async Task PurgeAsync(string queryId = null, IMobileServiceTableQuery<T> query = null, bool force = false, CancellationToken cancellationToken = default)
        {
            IList<string> ids = null;
            if (query != null)
            {
                var id = IdProperty();
                ids = (await query.ToListAsync()).Select(i => (string)id.ValueProvider.GetValue(i)).ToList();
            }
            await _context.PurgeAsync(TableName, queryId, ids, force);
        }

        #region Private

        private JObject ToJson(T instance)
        {
            if (instance == null) throw new ArgumentNullException(nameof(instance));
            return JObject.FromObject(instance, MobileServiceClient.Serializer);
        }

        private static JObject RequireId(JObject item)
        {
            if (string.IsNullOrEmpty((string)item["id"]))
            {
                throw new ArgumentException("The item has no id.");
            }
            return item;
        }

        private Newtonsoft.Json.Serialization.JsonProperty IdProperty()
        {
            return MobileServiceClient.GetContract(typeof(T)).Properties.GetClosestMatchProperty("id")
                ?? throw new InvalidOperationException($"{typeof(T).Name} has no id property.");
        }

        #endregion Private
    }
}
