// Stand-in for MvvmCross (not served here): navigation between view models with parameters and
// awaited results. The view is shown and closed by the presenter through IMvxViewDispatcher.
using System;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.IoC;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Navigation
{
    public interface IMvxNavigateEventArgs
    {
    }

    public interface IMvxNavigationService
    {
        Task<bool> Navigate<TViewModel>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel;

        Task<bool> Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel<TParameter>;

        /// <summary>
        /// Ends with the value given to Close(viewModel, result), or default when the view went away
        /// without one.
        /// </summary>
        Task<TResult> Navigate<TViewModel, TResult>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModelResult<TResult>;

        Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel<TParameter, TResult>;

        Task<bool> Close(IMvxViewModel viewModel, CancellationToken cancellationToken = default);

        Task<bool> Close<TResult>(IMvxViewModelResult<TResult> viewModel, TResult result, CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// Navigations and closes here raise no events, unlike MvvmCross, whose navigation service
    /// raises WillNavigate and DidNavigate around each navigation and WillClose and DidClose around
    /// each close.
    /// </summary>
    public class MvxNavigationService : IMvxNavigationService
    {
        private readonly IMvxViewModelLoader _viewModelLoader;
        private readonly IMvxViewDispatcher _viewDispatcher;

        public MvxNavigationService(IMvxViewModelLoader viewModelLoader, IMvxViewDispatcher viewDispatcher, IMvxIoCProvider ioCProvider)
        {
            _viewModelLoader = viewModelLoader;
            _viewDispatcher = viewDispatcher;
        }

        public Task<bool> Navigate<TViewModel>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel
        {
            var viewModel = _viewModelLoader.LoadViewModel(new MvxViewModelRequest(typeof(TViewModel)), null);
            return ShowAsync(viewModel, presentationBundle);
        }

        public Task<bool> Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel<TParameter>
        {
            var viewModel = _viewModelLoader.LoadViewModel(new MvxViewModelRequest(typeof(TViewModel)), param, null);
            return ShowAsync(viewModel, presentationBundle);
        }

        public Task<TResult> Navigate<TViewModel, TResult>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModelResult<TResult>
        {
            var viewModel = (IMvxViewModelResult<TResult>)_viewModelLoader.LoadViewModel(new MvxViewModelRequest(typeof(TViewModel)), null);
            return ShowForResultAsync(viewModel, presentationBundle, cancellationToken);
        }

        public Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel<TParameter, TResult>
        {
            var viewModel = (IMvxViewModelResult<TResult>)_viewModelLoader.LoadViewModel(new MvxViewModelRequest(typeof(TViewModel)), param, null);
            return ShowForResultAsync(viewModel, presentationBundle, cancellationToken);
        }

        public Task<bool> Close(IMvxViewModel viewModel, CancellationToken cancellationToken = default)
        {
            return _viewDispatcher.CloseViewModel(viewModel);
        }

        /// <summary>
        /// The pending result is taken off the view model before the view closes (so the view's
        /// ViewDestroy does not cancel it) and completed with the result once the view is closed.
        /// </summary>
        public async Task<bool> Close<TResult>(IMvxViewModelResult<TResult> viewModel, TResult result, CancellationToken cancellationToken = default)
        {
            var completion = viewModel.CloseCompletionSource;
            viewModel.CloseCompletionSource = null;

            bool closed;
            try
            {
                closed = await _viewDispatcher.CloseViewModel(viewModel);
            }
            catch
            {
                viewModel.CloseCompletionSource = completion;
                throw;
            }

            if (closed)
            {
                completion?.TrySetResult(result);
            }
            else
            {
                viewModel.CloseCompletionSource = completion;
            }

            return closed;
        }

        /// <summary>
        /// Shows the view, then waits for the view model's Initialize to end.
        /// </summary>
        private async Task<bool> ShowAsync(IMvxViewModel viewModel, IMvxBundle presentationBundle)
        {
            var request = new MvxViewModelInstanceRequest(viewModel) { PresentationValues = presentationBundle };
            var shown = await _viewDispatcher.ShowViewModel(request);
            if (viewModel.InitializeTask != null)
            {
                await viewModel.InitializeTask.TaskCompleted;
            }

            return shown;
        }

        private async Task<TResult> ShowForResultAsync<TResult>(IMvxViewModelResult<TResult> viewModel, IMvxBundle presentationBundle, CancellationToken cancellationToken)
        {
            var completion = new TaskCompletionSource<object>();
            viewModel.CloseCompletionSource = completion;

            using (cancellationToken.Register(() => completion.TrySetCanceled()))
            {
                if (!await ShowAsync(viewModel, presentationBundle))
                {
                    viewModel.CloseCompletionSource = null;
                    return default;
                }

                try
                {
                    return (TResult)await completion.Task;
                }
                catch (OperationCanceledException)
                {
                    // The view went away without a result (ViewDestroy cancels the pending result).
                    return default;
                }
            }
        }
    }

    /// <summary>
    /// Named by the linker file only.
    /// </summary>
    public class MvxStringDictionaryNavigationSerializer
    {
    }
}
