// Stand-in for MvvmCross (not served here): the view side of navigation: the view-model to view
// lookup and the dispatcher that runs the presenter on the UI thread.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Exceptions;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;

namespace MvvmCross.Views
{
    public interface IMvxView : IMvxDataConsumer
    {
        IMvxViewModel ViewModel { get; set; }
    }

    public interface IMvxView<TViewModel> : IMvxView
        where TViewModel : class, IMvxViewModel
    {
    }

    public interface IMvxViewDispatcher
    {
        Task<bool> ShowViewModel(MvxViewModelRequest request);

        Task<bool> CloseViewModel(IMvxViewModel viewModel);
    }

    /// <summary>
    /// Hands show and close to the presenter, on the UI thread.
    /// </summary>
    public class MvxViewDispatcher : IMvxViewDispatcher
    {
        private readonly IMvxViewPresenter _presenter;
        private readonly IMvxMainThreadAsyncDispatcher _mainThreadDispatcher;

        public MvxViewDispatcher(IMvxViewPresenter presenter, IMvxMainThreadAsyncDispatcher mainThreadDispatcher)
        {
            _presenter = presenter;
            _mainThreadDispatcher = mainThreadDispatcher;
        }

        public async Task<bool> ShowViewModel(MvxViewModelRequest request)
        {
            var shown = false;
            await _mainThreadDispatcher.ExecuteOnMainThreadAsync(async () => shown = await _presenter.Show(request));
            return shown;
        }

        public async Task<bool> CloseViewModel(IMvxViewModel viewModel)
        {
            var closed = false;
            await _mainThreadDispatcher.ExecuteOnMainThreadAsync(async () => closed = await _presenter.Close(viewModel));
            return closed;
        }
    }

    public interface IMvxViewsContainer
    {
        void AddAll(IDictionary<Type, Type> viewModelViewLookup);

        Type GetViewType(Type viewModelType);
    }

    /// <summary>
    /// The view-model to view lookup the setup fills from InitializeLookupDictionary.
    /// </summary>
    public class MvxViewsContainer : IMvxViewsContainer
    {
        private readonly Dictionary<Type, Type> _lookup = new Dictionary<Type, Type>();

        public void Add(Type viewModelType, Type viewType)
        {
            lock (_lookup)
            {
                _lookup[viewModelType] = viewType;
            }
        }

        public void AddAll(IDictionary<Type, Type> viewModelViewLookup)
        {
            foreach (var pair in viewModelViewLookup)
            {
                Add(pair.Key, pair.Value);
            }
        }

        public Type GetViewType(Type viewModelType)
        {
            lock (_lookup)
            {
                if (_lookup.TryGetValue(viewModelType, out var viewType))
                {
                    return viewType;
                }
            }

            // A view-model type with no registered view throws MvxException here, with no further
            // lookup. MvvmCross's views container instead asks its secondary view finders first,
            // then throws KeyNotFoundException.
            throw new MvxException($"No view is registered for {viewModelType.FullName}");
        }
    }
}
