// Stand-in for MvvmCross (not served here): the view-model interfaces the app implements and the
// navigation uses. Only the members the code uses.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MvvmCross.ViewModels
{
    /// <summary>
    /// Lifecycle: constructed by the container, Prepare(), Prepare(parameter), Initialize(); the view
    /// then calls ViewCreated, ViewAppearing/ViewAppeared, ViewDisappearing/ViewDisappeared and
    /// ViewDestroy when it is removed.
    /// </summary>
    public interface IMvxViewModel
    {
        void ViewCreated();

        void ViewAppearing();

        void ViewAppeared();

        void ViewDisappearing();

        void ViewDisappeared();

        void ViewDestroy(bool viewFinishing = true);

        void Prepare();

        Task Initialize();

        /// <summary>
        /// The running Initialize(), set by the loader.
        /// </summary>
        MvxNotifyTask InitializeTask { get; set; }
    }

    public interface IMvxViewModel<in TParameter> : IMvxViewModel
    {
        void Prepare(TParameter parameter);
    }

    public interface IMvxViewModelResult<TResult> : IMvxViewModel
    {
        /// <summary>
        /// Set by the navigation before the view is shown; completed with the result by
        /// Close(viewModel, result).
        /// </summary>
        TaskCompletionSource<object> CloseCompletionSource { get; set; }
    }

    public interface IMvxViewModel<in TParameter, TResult> : IMvxViewModel<TParameter>, IMvxViewModelResult<TResult>
    {
    }

    /// <summary>
    /// Presentation values passed along with a navigation.
    /// </summary>
    public interface IMvxBundle
    {
    }
}
