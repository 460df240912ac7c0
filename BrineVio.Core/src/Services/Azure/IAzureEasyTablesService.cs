/*
 * Declares a disposable Azure Mobile Services table service that invokes caller-supplied
 * operations with or without a result, exposes the MobileServiceClient, clears the local sync
 * store, and returns typed sync tables limited to AzureTableModelBase subclasses.
 */
using System;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;
using Microsoft.WindowsAzure.MobileServices.Sync;
using BrineVio.Core.Models.Azure;

namespace BrineVio.Core.Services.Azure
{
    public interface IAzureEasyTablesService : IDisposable
    {
        Task InvokeOperationAsync(Func<Task> operation);

        Task<T> InvokeOperationAsync<T>(Func<Task<T>> operation);

        Task<MobileServiceClient> GetMobileServiceClientAsync();

        Task ClearSyncStoreAsync();

        Task<IMobileServiceSyncTable<T>> GetTableAsync<T>()
            where T : AzureTableModelBase;
    }
}
