/*
 * Pairs a table query with the id that names it, for Azure table model types only.
 */
namespace BrineVio.Core.Models.Azure.Filters
{
    using System;
    using Microsoft.WindowsAzure.MobileServices;

    public sealed class AzureTablesSyncFilter<T>
        where T : AzureTableModelBase
    {
        public IMobileServiceTableQuery<T> Query { get; }

        public string QueryId { get; }

        public AzureTablesSyncFilter(IMobileServiceTableQuery<T> query, string queryId)
        {
            // Both arguments are required; a null query or id throws ArgumentNullException at
            // construction.
            Query = query ?? throw new ArgumentNullException(nameof(query));
            QueryId = queryId ?? throw new ArgumentNullException(nameof(queryId));
        }
    }
}
