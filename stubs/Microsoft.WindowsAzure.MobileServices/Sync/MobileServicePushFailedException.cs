// Stand-in for the Azure Mobile Apps client (not served): what a failed push reports, per operation.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Microsoft.WindowsAzure.MobileServices.Sync
{
    public enum MobileServicePushStatus
    {
        /// <summary>Every operation reached the server and was accepted.</summary>
        Complete,
        /// <summary>Every operation was tried; at least one was refused (see Errors).</summary>
        CompleteWithErrors,
        CancelledByNetworkError,
        CancelledByAuthenticationError,
        CancelledByToken
    }

    public enum MobileServiceTableOperationKind
    {
        Insert,
        Update,
        Delete
    }

    public class MobileServicePushCompletionResult
    {
        public MobileServicePushCompletionResult(IList<MobileServiceTableOperationError> errors, MobileServicePushStatus status)
        {
            Errors = new ReadOnlyCollection<MobileServiceTableOperationError>(errors);
            Status = status;
        }

        public MobileServicePushStatus Status { get; }

        public ReadOnlyCollection<MobileServiceTableOperationError> Errors { get; }
    }

    public class MobileServicePushFailedException : Exception
    {
        public MobileServicePushFailedException(MobileServicePushCompletionResult pushResult, Exception innerException)
            : base("Push operation has failed. See the PushResult for details.", innerException)
        {
            PushResult = pushResult;
        }

        public MobileServicePushCompletionResult PushResult { get; }
    }

    /// <summary>
    /// One queued operation the server refused. The operation stays queued until the app resolves
    /// it with one of the Cancel methods or a later push succeeds.
    /// </summary>
    public class MobileServiceTableOperationError
    {
        private readonly MobileServiceSyncContext _context;

        internal MobileServiceTableOperationError(MobileServiceSyncContext context, string operationId, MobileServiceTableOperationKind operationKind,
                                                  HttpStatusCode? status, string tableName, JObject item, string rawResult, JObject result)
        {
            _context = context;
            Id = operationId;
            OperationKind = operationKind;
            Status = status;
            TableName = tableName;
            Item = item;
            RawResult = rawResult;
            Result = result;
        }

        public string Id { get; }

        public MobileServiceTableOperationKind OperationKind { get; }

        public HttpStatusCode? Status { get; }

        public string TableName { get; }

        /// <summary>The local item the operation sent.</summary>
        public JObject Item { get; }

        public string RawResult { get; }

        /// <summary>The server's answer when it was a JSON object (on a conflict: the server's copy).</summary>
        public JObject Result { get; }

        public bool Handled { get; private set; }

        /// <summary>Drops the operation and replaces the local item with the given one.</summary>
        public async Task CancelAndUpdateItemAsync(JObject item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));
            await _context.CancelOperationAsync(Id, TableName, item, discard: false);
            Handled = true;
        }
    }
}
