using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.WindowsAzure.MobileServices;
using Microsoft.WindowsAzure.MobileServices.SQLiteStore;
using Microsoft.WindowsAzure.MobileServices.Sync;
using BrineVio.Core.Adapters;
using BrineVio.Core.Models.Azure;
using static BrineVio.Core.AResources.Constants.Constants;

namespace BrineVio.Core.Services.Azure
{
    /// <summary>
    /// Owns the mobile service client and its SQLite offline store. Both are created on first use,
    /// so every access goes through InvokeOperationAsync or one of the Get methods, which wait for
    /// that to finish.
    /// </summary>
    public sealed class AzureEasyTablesService : IAzureEasyTablesService
    {
        #region Fields

        private readonly ILogger<AzureEasyTablesService> _log;
        private readonly INativeHttpAdapter _httpAdapter;

        private readonly SemaphoreSlim _initializeLock = new SemaphoreSlim(1, 1);

        private MobileServiceClient _client;
        private MobileServiceSQLiteStore _store;

        #endregion Fields

        #region Constructor

        public AzureEasyTablesService(ILogger<AzureEasyTablesService> log, INativeHttpAdapter httpAdapter)
        {
            _log = log;
            _httpAdapter = httpAdapter;
        }

        #endregion Constructor

        #region IAzureEasyTablesService

        public async Task InvokeOperationAsync(Func<Task> operation)
        {
            if (operation == null) throw new ArgumentNullException(nameof(operation));

            await EnsureInitializedAsync();
            await operation();
        }

        public async Task<T> InvokeOperationAsync<T>(Func<Task<T>> operation)
        {
            if (operation == null) throw new ArgumentNullException(nameof(operation));

            await EnsureInitializedAsync();
            return await operation();
        }

        public async Task<MobileServiceClient> GetMobileServiceClientAsync()
        {
            await EnsureInitializedAsync();
            return _client;
        }

        public async Task<IMobileServiceSyncTable<T>> GetTableAsync<T>()
            where T : AzureTableModelBase
        {
            var client = await GetMobileServiceClientAsync();
            return client.GetSyncTable<T>();
        }

        /// <summary>
        /// Drops the local rows, the queued operations and the incremental pull state of all four
        /// tables. The server keeps its rows, so the next sync pulls them again in full.
        /// </summary>
        public async Task ClearSyncStoreAsync()
        {
            await (await GetTableAsync<ProjectPictureTableModel>()).PurgeAsync(force: true);
            await (await GetTableAsync<ProjectMeasurementDataTableModel>()).PurgeAsync(force: true);
            await (await GetTableAsync<ProjectDataTableModel>()).PurgeAsync(force: true);
            await (await GetTableAsync<ProjectTableModel>()).PurgeAsync(force: true);

            _log.LogDebug("The sync store has been cleared");
        }

        #endregion IAzureEasyTablesService

        #region IDisposable

        public void Dispose()
        {
            _client?.Dispose();
            _store?.Dispose();
            _client = null;
            _store = null;
        }

        #endregion IDisposable

        #region Private members

        /// <summary>
        /// Every request of the client passes the auth handler first, then the platform handler.
        /// A failed attempt leaves nothing behind, so the next call tries again.
        /// </summary>
        private async Task EnsureInitializedAsync()
        {
            if (_client != null) return;

            await _initializeLock.WaitAsync();
            try
            {
                if (_client != null) return;

                var authHandler = new AzureAuthHandler { Key = AzureMobileAppKey };
                var client = new MobileServiceClient(AzureMobileAppUrl, authHandler, _httpAdapter.HttpMessageHandler);
                authHandler.Client = client;

                var folder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.Create);
                var store = new MobileServiceSQLiteStore(Path.Combine(folder, AzureSyncStoreFileName));
                store.DefineTable<ProjectTableModel>();
                store.DefineTable<ProjectDataTableModel>();
                store.DefineTable<ProjectMeasurementDataTableModel>();
                store.DefineTable<ProjectPictureTableModel>();

                try
                {
                    await client.SyncContext.InitializeAsync(store);
                }
                catch
                {
                    store.Dispose();
                    client.Dispose();
                    throw;
                }

                _store = store;
                _client = client;
                _log.LogDebug("Azure mobile service client initialized for {0}", AzureMobileAppUrl);
            }
            finally
            {
                _initializeLock.Release();
            }
        }

        #endregion Private members
    }
}
