// Stand-in for the Azure Mobile Apps client (not served): the offline sync context. It keeps the queue
// of local inserts, updates and deletes, pushes them to /tables/{name} and pulls server rows into the
// local store, page by page and incrementally by updatedAt per query id.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Microsoft.WindowsAzure.MobileServices.Sync
{
    public interface IMobileServiceSyncContext
    {
        /// <summary>Number of queued operations not yet accepted by the server.</summary>
        long PendingOperations { get; }

        Task InitializeAsync(IMobileServiceLocalStore store);

        /// <summary>
        /// Sends every queued operation in order. Throws MobileServicePushFailedException when any
        /// was refused or the push stopped early (network, authentication, cancellation).
        /// </summary>
        Task PushAsync(CancellationToken cancellationToken = default);
    }

    public sealed class MobileServiceSyncContext : IMobileServiceSyncContext
    {
        #region Fields

        private const string OperationsTable = "__operations";
        private const string ConfigTable = "__config";
        private const string DeltaTokenPrefix = "deltaToken|";

        private static readonly string[] SystemProperties = { "createdAt", "updatedAt", "version", "deleted" };

        private readonly MobileServiceClient _client;
        private readonly SemaphoreSlim _queueLock = new SemaphoreSlim(1, 1);
        private readonly SemaphoreSlim _pushLock = new SemaphoreSlim(1, 1);
        private long _sequence;

        #endregion Fields

        internal MobileServiceSyncContext(MobileServiceClient client)
        {
            _client = client;
        }

        public IMobileServiceLocalStore Store { get; private set; }

        public bool IsInitialized { get; private set; }

        public long PendingOperations
        {
            get
            {
                EnsureInitialized();
                return Store.CountAsync(OperationsTable).GetAwaiter().GetResult();
            }
        }

        /// <summary>
        /// No sync handler is taken here. Refused operations are never offered to a handler for
        /// conflict resolution, as they are in the real context. They go straight into the push
        /// exception's Errors.
        /// </summary>
        public async Task InitializeAsync(IMobileServiceLocalStore store)
        {
            if (store == null) throw new ArgumentNullException(nameof(store));
            // Only the operation queue and config tables are declared. The real context also keeps
            // an errors table, so its push errors persist in the store. Here they live only in the
            // thrown exception.
            store.DefineTable(OperationsTable);
            store.DefineTable(ConfigTable);
            await store.InitializeAsync();

            Store = store;
            _sequence = (await store.ReadAsync(OperationsTable)).Select(o => (long)o["sequence"]).DefaultIfEmpty(0).Max();
            IsInitialized = true;
        }

        #region Push

        public async Task PushAsync(CancellationToken cancellationToken = default)
        {
            EnsureInitialized();
            await _pushLock.WaitAsync(cancellationToken);
            try
            {
                var errors = new List<MobileServiceTableOperationError>();
                var status = MobileServicePushStatus.Complete;
                Exception failure = null;

                var operations = (await Store.ReadAsync(OperationsTable)).OrderBy(o => (long)o["sequence"]).ToList();
                foreach (var operation in operations)
                {
                    try
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        var error = await PushOperationAsync(operation, cancellationToken);
                        if (error == null) continue;

                        errors.Add(error);
                        if (error.Status == HttpStatusCode.Unauthorized)
                        {
                            status = MobileServicePushStatus.CancelledByAuthenticationError;
                            break;
                        }
                    }
                    catch (OperationCanceledException ex) when (cancellationToken.IsCancellationRequested)
                    {
                        status = MobileServicePushStatus.CancelledByToken;
                        failure = ex;
                        break;
                    }
                    catch (Exception ex) when (ex is HttpRequestException || ex is OperationCanceledException || ex is IOException)
                    {
                        // No answer from the server (down, unreachable, timed out).
                        status = MobileServicePushStatus.CancelledByNetworkError;
                        failure = ex;
                        break;
                    }
                }

                if (status == MobileServicePushStatus.Complete && errors.Count > 0)
                {
                    status = MobileServicePushStatus.CompleteWithErrors;
                }
                if (status != MobileServicePushStatus.Complete)
                {
                    throw new MobileServicePushFailedException(new MobileServicePushCompletionResult(errors, status), failure);
                }
            }
            finally
            {
                _pushLock.Release();
            }
        }

        /// <summary>Sends one operation; returns the error when the server refused it.</summary>
        private async Task<MobileServiceTableOperationError> PushOperationAsync(JObject operation, CancellationToken cancellationToken)
        {
            var tableName = (string)operation["tableName"];
            var itemId = (string)operation["itemId"];
            var kind = Kind(operation);

            var item = kind == MobileServiceTableOperationKind.Delete ? (JObject)operation["item"] : await Store.LookupAsync(tableName, itemId);
            if (item == null)
            {
                await RemoveOperationAsync((string)operation["id"]);
                return null;
            }

            var version = (string)item["version"];
            var itemPath = Uri.EscapeDataString(tableName) + "/" + Uri.EscapeDataString(itemId);
            HttpResponseMessage response;
            switch (kind)
            {
                case MobileServiceTableOperationKind.Insert:
                    response = await _client.SendTableRequestAsync(HttpMethod.Post, Uri.EscapeDataString(tableName), WithoutSystemProperties(item), null, cancellationToken);
                    break;
                case MobileServiceTableOperationKind.Update:
                    response = await _client.SendTableRequestAsync(HttpMethod.Patch, itemPath, WithoutSystemProperties(item), version, cancellationToken);
                    break;
                default:
                    response = await _client.SendTableRequestAsync(HttpMethod.Delete, itemPath, null, version, cancellationToken);
                    break;
            }

            using (response)
            {
                var raw = response.Content == null ? null : await response.Content.ReadAsStringAsync();
                var result = ParseJson(raw) as JObject;

                // A delete of a row the server no longer has is done.
                if (response.IsSuccessStatusCode || (kind == MobileServiceTableOperationKind.Delete && response.StatusCode == HttpStatusCode.NotFound))
                {
                    await CompleteOperationAsync(operation, kind == MobileServiceTableOperationKind.Delete ? null : result);
                    return null;
                }

                return new MobileServiceTableOperationError(this, (string)operation["id"], kind, response.StatusCode, tableName, item, raw, result);
            }
        }

        /// <summary>
        /// Removes an accepted operation and stores the server's copy of the item. If the item was
        /// changed locally while it was on its way, the operation stays as an update.
        /// </summary>
        private async Task CompleteOperationAsync(JObject pushed, JObject result)
        {
            await _queueLock.WaitAsync();
            try
            {
                var tableName = (string)pushed["tableName"];
                var current = await Store.LookupAsync(OperationsTable, (string)pushed["id"]);
                if (current == null) return;

                if ((long)current["revision"] == (long)pushed["revision"])
                {
                    await Store.DeleteAsync(OperationsTable, (string)current["id"]);
                    if (result != null) await Store.UpsertAsync(tableName, result);
                    return;
                }

                if (Kind(current) == MobileServiceTableOperationKind.Insert)
                {
                    current["kind"] = MobileServiceTableOperationKind.Update.ToString();
                    await Store.UpsertAsync(OperationsTable, current);
                }
                var local = await Store.LookupAsync(tableName, (string)current["itemId"]);
                if (local != null && result?["version"] != null)
                {
                    local["version"] = result["version"];
                    await Store.UpsertAsync(tableName, local);
                }
            }
            finally
            {
                _queueLock.Release();
            }
        }

        internal async Task CancelOperationAsync(string operationId, string tableName, JObject item, bool discard)
        {
            await _queueLock.WaitAsync();
            try
            {
                await Store.DeleteAsync(OperationsTable, operationId);
                if (discard)
                {
                    await Store.DeleteAsync(tableName, (string)item["id"]);
                }
                else
                {
                    await Store.UpsertAsync(tableName, item);
                }
            }
            finally
            {
                _queueLock.Release();
            }
        }

        #endregion Push

        #region Pull and purge

        /// <summary>
        /// Pulls the rows of one table that match the filter. Pushes first when the table has
        /// queued operations, so the pull cannot overwrite them.
        /// </summary>
        public async Task PullAsync(string tableName, string queryId, string filter, PullOptions pullOptions, CancellationToken cancellationToken = default)
        {
            EnsureInitialized();
            if ((await Store.ReadAsync(OperationsTable)).Any(o => (string)o["tableName"] == tableName))
            {
                await PushAsync(cancellationToken);
            }

            var pageSize = pullOptions?.MaxPageSize ?? 50;
            var tokenKey = string.IsNullOrEmpty(queryId) ? null : DeltaTokenPrefix + tableName + "|" + queryId;
            var token = tokenKey == null ? default : await ReadDeltaTokenAsync(tokenKey);
            var skip = 0;

            while (true)
            {
                var pageFilter = filter;
                if (tokenKey != null)
                {
                    var since = "(updatedAt ge datetimeoffset'" + token.ToString("o", CultureInfo.InvariantCulture) + "')";
                    pageFilter = filter == null ? since : "(" + filter + " and " + since + ")";
                }

                var query = new StringBuilder(Uri.EscapeDataString(tableName)).Append('?');
                if (pageFilter != null) query.Append("$filter=").Append(Uri.EscapeDataString(pageFilter)).Append('&');
                query.Append("$orderby=updatedAt&$skip=").Append(skip).Append("&$top=").Append(pageSize).Append("&__includeDeleted=true");

                var items = await GetPageAsync(query.ToString(), cancellationToken);
                if (items.Count == 0) break;

                await StorePulledItemsAsync(tableName, items);

                if (tokenKey != null)
                {
                    // The next page starts at the newest updatedAt seen, skipping the rows of this
                    // page that share it.
                    var newest = UpdatedAt(items[items.Count - 1]);
                    if (newest.HasValue && newest.Value > token)
                    {
                        token = newest.Value;
                        skip = items.Count(i => UpdatedAt(i) == newest);
                    }
                    else
                    {
                        skip += items.Count;
                    }
                    await Store.UpsertAsync(ConfigTable, new JObject { ["id"] = tokenKey, ["value"] = token.ToString("o", CultureInfo.InvariantCulture) });
                }
                else
                {
                    skip += items.Count;
                }

                if (items.Count < pageSize) break;
            }
        }

        internal async Task PurgeAsync(string tableName, string queryId, IList<string> ids, bool force)
        {
            EnsureInitialized();
            await _queueLock.WaitAsync();
            try
            {
                var operations = (await Store.ReadAsync(OperationsTable)).Where(o => (string)o["tableName"] == tableName).ToList();
                if (operations.Count > 0 && !force)
                {
                    throw new InvalidOperationException($"The table '{tableName}' has pending operations. Push them first, or purge with force.");
                }
                foreach (var operation in operations)
                {
                    await Store.DeleteAsync(OperationsTable, (string)operation["id"]);
                }

                if (ids == null)
                {
                    await Store.DeleteAllAsync(tableName);
                }
                else
                {
                    foreach (var id in ids) await Store.DeleteAsync(tableName, id);
                }

                var tableTokens = DeltaTokenPrefix + tableName + "|";
                foreach (var config in await Store.ReadAsync(ConfigTable))
                {
                    var key = (string)config["id"];
                    if (queryId != null ? key == tableTokens + queryId : (ids == null && key.StartsWith(tableTokens, StringComparison.Ordinal)))
                    {
                        await Store.DeleteAsync(ConfigTable, key);
                    }
                }
            }
            finally
            {
                _queueLock.Release();
            }
        }

        private async Task<IList<JObject>> GetPageAsync(string pathAndQuery, CancellationToken cancellationToken)
        {
            using (var response = await _client.SendTableRequestAsync(HttpMethod.Get, pathAndQuery, null, null, cancellationToken))
            {
                var raw = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                {
                    throw new MobileServiceInvalidOperationException(
                        $"The request could not be completed. ({(int)response.StatusCode} {response.ReasonPhrase})", response.RequestMessage, response);
                }

                var json = ParseJson(raw);
                var items = json as JArray ?? (json as JObject)?["results"] as JArray
                    ?? throw new MobileServiceInvalidOperationException("The server's answer is not a list of items.", response.RequestMessage, response);
                return items.OfType<JObject>().ToList();
            }
        }

        private async Task StorePulledItemsAsync(string tableName, IList<JObject> items)
        {
            await _queueLock.WaitAsync();
            try
            {
                // Items with a queued local change keep the local version.
                var pending = new HashSet<string>((await Store.ReadAsync(OperationsTable))
                    .Where(o => (string)o["tableName"] == tableName)
                    .Select(o => (string)o["itemId"]));

                foreach (var item in items)
                {
                    var id = (string)item["id"];
                    if (id == null || pending.Contains(id)) continue;

                    if ((bool?)item["deleted"] == true)
                    {
                        await Store.DeleteAsync(tableName, id);
                    }
                    else
                    {
                        await Store.UpsertAsync(tableName, item);
                    }
                }
            }
            finally
            {
                _queueLock.Release();
            }
        }

        private async Task<DateTimeOffset> ReadDeltaTokenAsync(string key)
        {
            var config = await Store.LookupAsync(ConfigTable, key);
            var value = (string)config?["value"];
            return value == null
                ? new DateTimeOffset(1970, 1, 1, 0, 0, 0, TimeSpan.Zero)
                : DateTimeOffset.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
        }

        #endregion Pull and purge

        #region Local writes (from the sync tables)

        internal async Task<IList<JObject>> ReadAsync(string tableName)
        {
            EnsureInitialized();
            return await Store.ReadAsync(tableName);
        }

        internal async Task InsertAsync(string tableName, JObject item)
        {
            EnsureInitialized();
            // An item without an id is not given one here. The real client assigns a new GUID id
            // before storing the item.
            var id = (string)item["id"];
            await _queueLock.WaitAsync();
            try
            {
                if (await Store.LookupAsync(tableName, id) != null || await FindOperationAsync(tableName, id) != null)
                {
                    throw new InvalidOperationException($"An item with id '{id}' already exists in table '{tableName}'.");
                }
                await Store.UpsertAsync(tableName, item);
                await AddOperationAsync(tableName, id, MobileServiceTableOperationKind.Insert, null);
            }
            finally
            {
                _queueLock.Release();
            }
        }

        internal async Task UpdateAsync(string tableName, JObject item)
        {
            EnsureInitialized();
            var id = (string)item["id"];
            await _queueLock.WaitAsync();
            try
            {
                var operation = await FindOperationAsync(tableName, id);
                if (operation != null && Kind(operation) == MobileServiceTableOperationKind.Delete)
                {
                    throw new InvalidOperationException($"The item with id '{id}' in table '{tableName}' has been deleted.");
                }

                // The models do not carry the server's version, so the stored one is kept.
                var existing = await Store.LookupAsync(tableName, id);
                if (item["version"] == null && existing?["version"] != null)
                {
                    item["version"] = existing["version"];
                }
                await Store.UpsertAsync(tableName, item);

                if (operation == null)
                {
                    await AddOperationAsync(tableName, id, MobileServiceTableOperationKind.Update, null);
                }
                else
                {
                    await TouchOperationAsync(operation);
                }
            }
            finally
            {
                _queueLock.Release();
            }
        }

        internal async Task DeleteAsync(string tableName, JObject item)
        {
            EnsureInitialized();
            var id = (string)item["id"];
            await _queueLock.WaitAsync();
            try
            {
                var operation = await FindOperationAsync(tableName, id);
                var existing = await Store.LookupAsync(tableName, id) ?? item;
                await Store.DeleteAsync(tableName, id);

                if (operation == null)
                {
                    await AddOperationAsync(tableName, id, MobileServiceTableOperationKind.Delete, existing);
                }
                else if (Kind(operation) == MobileServiceTableOperationKind.Insert)
                {
                    // Never reached the server: nothing to send.
                    await Store.DeleteAsync(OperationsTable, (string)operation["id"]);
                }
                else if (Kind(operation) == MobileServiceTableOperationKind.Update)
                {
                    operation["kind"] = MobileServiceTableOperationKind.Delete.ToString();
                    operation["item"] = existing;
                    await TouchOperationAsync(operation);
                }
                else
                {
                    throw new InvalidOperationException($"The item with id '{id}' in table '{tableName}' has already been deleted.");
                }
            }
            finally
            {
                _queueLock.Release();
            }
        }

        #endregion Local writes (from the sync tables)

        #region Operation queue

        private async Task<JObject> FindOperationAsync(string tableName, string itemId)
        {
            return (await Store.ReadAsync(OperationsTable))
                .FirstOrDefault(o => (string)o["tableName"] == tableName && (string)o["itemId"] == itemId);
        }

        private Task AddOperationAsync(string tableName, string itemId, MobileServiceTableOperationKind kind, JObject item)
        {
            var operation = new JObject
            {
                ["id"] = Guid.NewGuid().ToString(),
                ["sequence"] = Interlocked.Increment(ref _sequence),
                ["kind"] = kind.ToString(),
                ["tableName"] = tableName,
                ["itemId"] = itemId,
                ["revision"] = 0L
            };
            if (item != null) operation["item"] = item;
            return Store.UpsertAsync(OperationsTable, operation);
        }

        private Task TouchOperationAsync(JObject operation)
        {
            operation["revision"] = (long)operation["revision"] + 1;
            return Store.UpsertAsync(OperationsTable, operation);
        }

        private async Task RemoveOperationAsync(string operationId)
        {
            await _queueLock.WaitAsync();
            try
            {
                await Store.DeleteAsync(OperationsTable, operationId);
            }
            finally
            {
                _queueLock.Release();
            }
        }

        private static MobileServiceTableOperationKind Kind(JObject operation)
        {
            return (MobileServiceTableOperationKind)Enum.Parse(typeof(MobileServiceTableOperationKind), (string)operation["kind"]);
        }

        #endregion Operation queue

        #region Helpers

        private void EnsureInitialized()
        {
            if (!IsInitialized)
            {
                throw new InvalidOperationException("The sync context is not initialized; call InitializeAsync with a local store first.");
            }
        }

        private static JObject WithoutSystemProperties(JObject item)
        {
            var copy = (JObject)item.DeepClone();
            foreach (var name in SystemProperties) copy.Remove(name);
            return copy;
        }

        private static DateTimeOffset? UpdatedAt(JObject item)
        {
            var value = item["updatedAt"];
            if (value == null || value.Type == JTokenType.Null) return null;
            if (value.Type == JTokenType.Date) return value.ToObject<DateTimeOffset>();
            return DateTimeOffset.TryParse((string)value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var result) ? result : (DateTimeOffset?)null;
        }

        /// <summary>Reads JSON keeping date strings as written, so they round-trip unchanged.</summary>
        internal static JToken ParseJson(string raw)
        {
            if (string.IsNullOrWhiteSpace(raw)) return null;
            try
            {
                using (var reader = new JsonTextReader(new StringReader(raw)) { DateParseHandling = DateParseHandling.None })
                {
                    return JToken.ReadFrom(reader);
                }
            }
            catch (JsonReaderException)
            {
                return null;
            }
        }

        #endregion Helpers
    }
}
