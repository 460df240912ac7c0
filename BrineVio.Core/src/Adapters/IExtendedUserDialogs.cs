/*
 * Extends the Acr.UserDialogs IUserDialogs service with a confirm dialog that takes an extended
 * config and an optional cancellation token and returns a string.
 */
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using BrineVio.Core.Models.Dialogs;

namespace BrineVio.Core.Adapters
{
    public interface IExtendedUserDialogs : IUserDialogs
    {
        Task<string> ConfirmAsync(ExtendedConfirmConfig config, CancellationToken? cancelToken = default);
    }
}
