/*
 * Loads a project's data items, shows them in a list that can be filtered by Gliederung and
 * searched by text, and routes taps on items to the measurement editor, the measurement creator,
 * the KM selector and PDF export. Prepare must run first, since it stores the project model that
 * every load uses; PostInitialize then performs the first load without an Azure sync. The full,
 * unfiltered item list is kept apart from ProjectDataList, which the filter service rebuilds from
 * it and which the text search then scans. The Gliederung filter is built lazily from the full
 * list, and every refresh discards it. Search results are positions in ProjectDataList, and a
 * cursor over them drives back and forward navigation, selection and scroll requests to the view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Microsoft.Extensions.Logging;
using BrineVio.Core.Adapters;
using BrineVio.Core.Helpers;
using BrineVio.Core.Models.Azure;
using BrineVio.Core.Models.Azure.Filters;
using BrineVio.Core.Models.Base;
using BrineVio.Core.Models.Projects;
using BrineVio.Core.ViewModels.PDF;
using BrineVio.Core.ViewModels.Projects.MeasurementData;
using BrineVio.Core.ViewModels.Projects.ProjectData.Creator;
using BrineVio.Core.ViewModels.Projects.ProjectData.Filter;
using BrineVio.Core.ViewModels.Projects.ProjectData.Items;
using BrineVio.Core.ViewModels.Projects.ProjectData.KMSelector;
using BrineVio.Core.ViewModels.Projects.ProjectData.PDF;
using BrineVio.Core.ViewModels.Projects.ProjectData.Services;
using BrineVio.Core.Services.Azure;
using Seldenor.FormsKit;

namespace BrineVio.Core.ViewModels.Projects.ProjectData
{
    /// <summary>
    /// Passed as "this" to the item-loading and item-creating service calls, so the items it builds
    /// can reach the edit and add commands declared on IProjectDataCommands.
    /// </summary>
    public sealed class ProjectDataViewModel : ViewModelBase<ProjectTableModel>,
                                               IProjectDataCommands
    {
        private readonly IMvxMainThreadAsyncDispatcher _mainThreadDispatcher;
        private readonly IAzureSyncService _azureSyncService;
        private readonly IProjectDataViewModelService _viewModelService;
        private readonly IProjectDataViewModelFilterService _viewModelFilterService;
        private readonly IProjectDataViewModelSearchService _viewModelSearchService;
        private readonly IViewStatsAdapter _viewStatsAdapter;
        private readonly ISettingsAdapter _settingsAdapter;

        /// <summary>
        /// Set in Prepare and never null afterwards; its PrjKey selects the data to load, and its
        /// Id and title feed PDF export.
        /// </summary>
        private ProjectTableModel _model;
        /// <summary>
        /// Positions in ProjectDataList, not in the full list, as returned by the search service
        /// for the list it was given.
        /// </summary>
        private IList<int> _searchResultsIndexes;
        /// <summary>
        /// Position within _searchResultsIndexes of the current hit; -1 when there are no hits.
        /// </summary>
        private int _searchCurrentResultIndex;

        #region Commands

        private ICommand _refreshCommand;
        private ICommand _openPdfCommand;
        public ICommand _kmSelectorCommand;
        public ICommand _gliederungFilterCommand;
        public ICommand _goSearchBackCommand;
        public ICommand _goSearchForwardCommand;

        /// <summary>
        /// Each command is created on first read and cached, so the view always binds to the same
        /// instance; this one refreshes with an Azure sync first.
        /// </summary>
        public ICommand RefreshCommand => _refreshCommand ??
                                          (_refreshCommand = new ExtendedMvxAsyncCommand(async () => await RefreshAsync(true)));

        public ICommand OpenPdfCommand => _openPdfCommand ??
                                          (_openPdfCommand = new ExtendedMvxAsyncCommand(async () => await OpenPdfAsync()));

        public ICommand KMSelectorCommand => _kmSelectorCommand ??
                                                 (_kmSelectorCommand = new MvxAsyncCommand(async () => await OpenKmSelectorAsync()));

        public ICommand GliederungFilterCommand => _gliederungFilterCommand ??
                                                   (_gliederungFilterCommand = new MvxAsyncCommand(async () => await OpenGliederungFilterAsync()));

        public ICommand GoSearchBackCommand => _goSearchBackCommand ??
                                                (_goSearchBackCommand = new MvxCommand(GoSearchBack));

        public ICommand GoSearchForwardCommand => _goSearchForwardCommand ??
                                                   (_goSearchForwardCommand = new MvxCommand(GoSearchForward));

        /// <summary>
        /// Unlike the commands above, these two are not cached, so each read of the property yields
        /// a new command object.
        /// </summary>
        ICommand IProjectDataCommands.EditTapCommand => new MvxAsyncCommand<ProjectDataListItemViewModelBase>(async arg => await EditRequstedAsync(arg));
        ICommand IProjectDataCommands.AddNewCommand => new MvxAsyncCommand<ProjectDataListItemViewModelBase>(async arg => await AddNewRequstedAsync(arg));

        #endregion

        #region Public properties

        private string _title;
        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        /// <summary>
        /// Null until the first load finishes; it is the input to the Gliederung filter and to
        /// filter creation.
        /// </summary>
        private IList<ProjectDataListItemViewModelBase> _fullProjectsDataList;

        private ObservableCollection<ProjectDataListItemViewModelBase> _projectDataList;
        public ObservableCollection<ProjectDataListItemViewModelBase> ProjectDataList
        {
            get => _projectDataList;
            set => SetProperty(ref _projectDataList, value);
        }

        #endregion

        #region Searching

        public string _textSearch;
        public string TextSearch
        {
            get => _textSearch;
            set
            {
                // Every change starts a new search that is not awaited; when searches overlap, the
                // check inside PerformTextSearchAsync keeps only the result that matches the
                // current text.
                SetProperty(ref _textSearch, value);
                this.PerformTextSearchAsync(true).DiscardTask();
            }
        }

        /// <summary>
        /// Null means no filter has been built since the last load; it is passed to the filter
        /// service as is in that state.
        /// </summary>
        private ProjectDataFilterModel _dataFilter;

        public string TextSearchDescription
        {
            get
            {
                if (!string.IsNullOrEmpty(_textSearch))
                {
                    // Text shorter than the service minimum shows the prompt to type more;
                    // otherwise the hit count is formatted into the resource string, with 0 when
                    // no results exist yet.
                    return _textSearch.Length >= _viewModelSearchService.MinimalTextSearchLength
                        ? string.Format(Resources["ProjectDataPageLabelFoundNResults"], (_searchResultsIndexes?.Count ?? 0))
                        : Resources["ProjectDataPageLabelFourSymbolsToSearch"];
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// With three hits, cursor 0 allows only forward, cursor 1 allows both, and cursor 2 allows
        /// only back; a cursor of -1 disables both.
        /// </summary>
        public bool CanGoSearchBack => _searchResultsIndexes != null &&
                                       _searchCurrentResultIndex > 0 &&
                                       _searchCurrentResultIndex < _searchResultsIndexes.Count;
        public bool CanGoSearchForward => _searchResultsIndexes != null &&
                                          _searchCurrentResultIndex < _searchResultsIndexes.Count - 1 &&
                                          _searchCurrentResultIndex >= 0;

        #endregion

        /// <summary>
        /// Raised on the main thread through the dispatcher so the view can scroll its list to the
        /// item.
        /// </summary>
        public event EventHandler<ProjectDataListItemViewModelBase> ScrollToRequested;

        public ProjectDataViewModel(ILocaleAdapter localeAdapter,
                                    IExtendedUserDialogs dialogs,
                                    IMvxMainThreadAsyncDispatcher mainThreadDispatcher,
                                    IMvxNavigationService navigationService,
                                    ILoggerFactory loggerFactory,
                                    IAzureSyncService azureSyncService,
                                    IProjectDataViewModelService viewModelFactory,
                                    IProjectDataViewModelFilterService viewModelFilterService,
                                    IProjectDataViewModelSearchService viewModelSearchService,
                                    IViewStatsAdapter viewStatsAdapter,
                                    ISettingsAdapter settingsAdapter) : base(localeAdapter, dialogs, navigationService, loggerFactory)

        {
            _mainThreadDispatcher = mainThreadDispatcher;
            _azureSyncService = azureSyncService;
            _viewModelService = viewModelFactory;
            _viewModelFilterService = viewModelFilterService;
            _viewModelSearchService = viewModelSearchService;
            _viewStatsAdapter = viewStatsAdapter;
            _settingsAdapter = settingsAdapter;
        }

        public override void Prepare(ProjectTableModel parameter)
        {
            // string.Join treats a null part as empty, so a missing description still yields the
            // order number followed by a space; the field is set directly, without change
            // notification, before the view binds.
            _model = parameter ?? throw new ArgumentNullException(nameof(parameter));

            _title = string.Join(" ", new[] {_model.AuftrNr, _model.PrjDescr });
        }

        protected override Task PostInitialize()
        {
            // The first load reads local data only; syncing happens just when the refresh command
            // asks for it.
            return RefreshAsync(false);
        }

        #region Reload

        private async Task RefreshAsync(bool requestSync)
        {
            // Edit, add, KM selector and filter requests check IsBusy and are ignored while a
            // refresh runs.
            IsBusy = true;
            try
            {
                if (requestSync)
                {
                    await SyncAzureTablesAsync();
                }

                // The old filter was built from the previous items, so it is dropped and rebuilt
                // on demand from the new list.
                _dataFilter = null;

                var sw = Stopwatch.StartNew();
                // The service gets this view model and the tablet flag, and returns the complete
                // item list for the project key.
                _fullProjectsDataList = await _viewModelService.LoadProjectDataAsync(_model.PrjKey, this, this.IsTablet());
                sw.Stop();
                Log.LogDebug("{0} items were created in {1} ms", _fullProjectsDataList?.Count, sw.ElapsedMilliseconds);

                _viewStatsAdapter.LogViewLoaded($"{nameof(IProjectDataViewModelService)}.LoadProjectDataAsync",
                                                sw.ElapsedMilliseconds);

                // Replaces ProjectDataList with the filtered items and then runs the current text
                // search against that new list.
                await PerformAllFiltersAsync();
            }
            finally
            {
                // Reset on every path, so a failed sync or load does not block later taps,
                // filters and selectors.
                IsBusy = false;
            }
        }

        private async Task SyncAzureTablesAsync()
        {
            // Sync pictures (images and thumbnails).
            var filterData = _settingsAdapter
                .GetAzureSyncFilter();
            // Pictures are synced before the tables, both with the same filter taken from
            // settings; only the three listed table types are synced.
            await _azureSyncService.SyncPicturesAsync(filterData);
            // Sync data from Azure.
            await _azureSyncService.SyncTablesAsync(filterData,
                typeof(ProjectDataTableModel),
                typeof(ProjectMeasurementDataTableModel),
                typeof(ProjectPictureTableModel));
        }

        #endregion

        #region Selection

        public void TrySelectItem(ProjectDataListItemViewModelBase selectedItem)
        {
            // Keeps at most one selected item: the previous selection is cleared only when another
            // item is chosen, so selecting the already selected item changes nothing.
            var itemToDeselect = ProjectDataList.FirstOrDefault(pd => pd.IsSelected);
            if (itemToDeselect != selectedItem)
            {
                if (itemToDeselect != null) itemToDeselect.IsSelected = false;
                selectedItem.IsSelected = true;
            }
        }

        private Task<ValueWrapper<bool>> OpenMeasurementViewModelAsync(ProjectDataListItemViewModelBase selectedItem)
        {
            TrySelectItem(selectedItem);

            var inData = selectedItem.MeasurementData;
            // Without measurement data the editor cannot open, so false is returned and the caller
            // skips updating the item.
            if (inData == null)
            {
                Log.LogWarning(
                    "OpenMeasurementViewModelAsync: Cannot obtain MeasurementViewModel.InData data from item {0}",
                    selectedItem.Model?.Id);
                return Task.FromResult(new ValueWrapper<bool>(false));
            }

            return NavigateAsync<MeasurementViewModel, MeasurementViewModel.InData, ValueWrapper<bool>>(inData);
        }

        private async Task EditRequstedAsync(ProjectDataListItemViewModelBase selectedItem)
        {
            if (IsBusy) return;
            // The item is refreshed in the list only when the measurement page reports true.
            if ((await OpenMeasurementViewModelAsync(selectedItem)))
            {
                await _viewModelService.UpdateViewModelAsync(selectedItem, ProjectDataList);
            }
        }

        private async Task AddNewRequstedAsync(ProjectDataListItemViewModelBase selectedItem)
        {
            if (IsBusy)
            {
                Log.LogDebug("AddNewRequstedAsync: IsBusy is true");
                return;
            }
            // Only Gliederung items offer adding a measurement; other item types are ignored.
            if (!(selectedItem is ProjectDataGliederungListItemViewModel item))
            {
                Log.LogDebug("AddNewRequstedAsync: not a ProjectDataGliederungListItemViewModel instance");
                return;
            }

            TrySelectItem(selectedItem);

            var selectedItemIndex = ProjectDataList.IndexOf(selectedItem);
            ProjectDataSummaryListItemViewModel summaryItem = null;

            // Walks up from the tapped item to the nearest summary item above it; for a list of
            // summary S, then G1 and G2, tapping G2 at index 2 checks indexes 2, 1 and 0 and finds
            // S, whose main text goes to the creator.
            for (int i = selectedItemIndex; i >= 0; i--)
            {
                var current = ProjectDataList[i];
                if (current is ProjectDataSummaryListItemViewModel summaryViewModel)
                {
                    summaryItem = summaryViewModel;
                    break;
                }
            }
            if (summaryItem == null)
            {
                Log.LogError("AddNewRequstedAsync: cannot find sumaary item");
                return;
            }

            // The creator needs the Gliederung filter, so it is built here if no filter exists
            // yet.
            await InitGliederungFilterAsync();

            var created = await NavigateAsync<MeasurementCreatorViewModel,
                                              MeasurementCreatorViewModel.InData,
                                              ProjectDataTableModel>(
                    new MeasurementCreatorViewModel.InData(selectedItem.Model, summaryItem.MainText, _dataFilter.GliederungFilter));

            // A null result means the creator was closed without creating anything.
            if (created == null)
            {
                Log.LogDebug("AddNewRequstedAsync: no new item was created");
                return;
            }

            var newViewModel = await _viewModelService.CreateViewModelAsync(created, this, selectedItem.SectionNumber);
            if (newViewModel == null)
            {
                Log.LogError("AddNewRequstedAsync: cannot create ViewModel from model {0}", created.Id);
                return;
            }

            // The new item goes directly after the tapped item in both lists, so the list on
            // screen matches the full list without running the filter again.
            _fullProjectsDataList.Insert(_fullProjectsDataList.IndexOf(selectedItem) + 1, newViewModel);
            ProjectDataList.Insert(ProjectDataList.IndexOf(selectedItem) + 1, newViewModel);

            // The insert shifts later positions, so search hits are recomputed; selection is not
            // moved, so the tapped item stays selected.
            await PerformTextSearchAsync(false);
        }

        #endregion

        #region Filtering


        public async Task PerformAllFiltersAsync()
        {
            // The order matters: the filter replaces ProjectDataList, and the search must then
            // scan the new list, since its hits are positions in that list.
            await DoGliederungFilterAsync();
            await PerformTextSearchAsync(true);
        }

        #endregion

        #region Searching

        public async Task PerformTextSearchAsync(bool allowSelection)
        {
            // List and text are captured before the await so the result can be matched against
            // what was actually searched.
            var list = ProjectDataList;
            var textSearch = TextSearch;
            var searchResultsIndexes = await _viewModelSearchService.PerformTextSearchAsync(list, textSearch);
            // A search started later, for newer text or a replaced list, sets the results instead.
            if (list != ProjectDataList || textSearch != TextSearch) return;
            _searchResultsIndexes = searchResultsIndexes;

            if (_searchResultsIndexes == null || _searchResultsIndexes.Count == 0)
            {
                // A cursor of -1 makes both navigation properties false.
                _searchCurrentResultIndex = -1;
            }
            else
            {
                _searchCurrentResultIndex = 0;
                if (allowSelection)
                {
                    // Jumps to the first hit, except when the caller wants to keep the current
                    // selection.
                    SelectItemFromTextSearch(_searchCurrentResultIndex);
                }
            }

            // The description and both navigation flags depend on the new hits, so the view is
            // told to read them again.
            RaisePropertiesChanged("TextSearchDescription", "CanGoSearchBack", "CanGoSearchForward");
        }

        private void SelectItemFromTextSearch(int resultIndex)
        {
            _searchCurrentResultIndex = resultIndex;
            // Translates the cursor into a list position, for example cursor 1 with hits [4, 9]
            // selects ProjectDataList[9].
            var projectDataListItem = ProjectDataList[_searchResultsIndexes[_searchCurrentResultIndex]];
            TrySelectItem(projectDataListItem);
            ScrollToItem(projectDataListItem);
            RaisePropertiesChanged("CanGoSearchBack", "CanGoSearchForward");
        }

        private void GoSearchBack()
        {
            if (CanGoSearchBack) SelectItemFromTextSearch(_searchCurrentResultIndex - 1);
        }

        private void GoSearchForward()
        {
            if (CanGoSearchForward) SelectItemFromTextSearch(_searchCurrentResultIndex + 1);
        }

        private void ScrollToItem(ProjectDataListItemViewModelBase item)
        {
            // Raised from view handle as scroll 'command' can be executed on main thread only
            _mainThreadDispatcher.ExecuteOnMainThreadAsync(() => ScrollToRequested?.Invoke(this, item));
        }

        #endregion

        #region KM Selector

        private async Task OpenKmSelectorAsync()
        {
            if (IsBusy) return;
            if (ProjectDataList == null)
            {
                Log.LogWarning("Cannot open KM selector because ProjectDataList is empty");
                return;
            }

            // Only items that report IsCoKM are offered for selection.
            var kmItemsList = ProjectDataList
                .Where(item => item.IsCoKM())
                .ToList();

            var selectedItem = await NavigationService.Navigate<ProjectDataKMSelectorViewModel, IList<ProjectDataListItemViewModelBase>, ProjectDataListItemViewModelBase>(kmItemsList);
            // A null result means the selector was closed without a choice.
            if (selectedItem != null)
            {
                ScrollToItem(selectedItem);
                TrySelectItem(selectedItem);
            }
        }

        #endregion

        #region Gliederung Filter

        private async Task DoGliederungFilterAsync()
        {
            var sw = Stopwatch.StartNew();

            // The full list is filtered with the current filter, which is null right after a
            // refresh.
            var filtered = await _viewModelFilterService.PerformFilterAsync(_fullProjectsDataList, _dataFilter);
            // A new collection instance is assigned, so a search still running against the old
            // list drops its results.
            ProjectDataList = new ObservableCollection<ProjectDataListItemViewModelBase>(filtered);

            sw.Stop();
            Log.LogDebug("PerformFilterAsync; \"ProjectDataList\" was set in {0} ms", sw.ElapsedMilliseconds);

            _viewStatsAdapter.LogViewLoaded($"{nameof(IProjectDataViewModelFilterService)}.PerformFilterAsync",
                                            sw.ElapsedMilliseconds);
        }

        private async Task InitGliederungFilterAsync()
        {
            // Built only once per load; later calls reuse the filter, including any changes the
            // filter page returned.
            if (_dataFilter == null)
            {
                IsBusy = true;
                _dataFilter = await _viewModelFilterService.CreateDataFilterAsync(_fullProjectsDataList);
                IsBusy = false;
            }
        }

        private async Task OpenGliederungFilterAsync()
        {
            // Ignored while busy or before the first load, since the filter is built from the full
            // list.
            if (IsBusy || _fullProjectsDataList == null)
            {
                return;
            }

            await InitGliederungFilterAsync();

            var filterResult = await NavigationService
                .Navigate<ProjectDataFilterViewModel, ProjectDataFilterModel, ProjectDataFilterModel>(_dataFilter);

            // A null result means the filter page was cancelled, so the current filter and list
            // stay as they are.
            if (filterResult != null)
            {
                _dataFilter = filterResult;
                // Filtering and search are started but not awaited, so this method returns before
                // the list is replaced.
                PerformAllFiltersAsync().DiscardTask();
            }
        }

        #endregion

        #region Export 
        public async Task OpenPdfAsync()
        {
            // On tablets the generator receives the items as currently shown; otherwise it
            // receives the filter, which is null if none has been built since the last load.
            ProjectPdfGeneratorViewModel.InData inData = this.IsTablet()
                ? new ProjectPdfGeneratorViewModel.InData(ProjectDataList, _model.PrjKey, _model.Id, Title)
                : new ProjectPdfGeneratorViewModel.InData(_dataFilter, _model.PrjKey, _model.Id, Title);

            var success = await NavigateAsync<ProjectPdfGeneratorViewModel, ProjectPdfGeneratorViewModel.InData, ValueWrapper<bool>>(inData);
            // The viewer opens only when the generator page reports that a PDF was produced.
            if (!success)
            {
                Log.LogDebug("ProjectPdfGeneratorViewModel returned false, no PDF file was generated.");
                return;
            }

            // The viewer receives only the project Id and title, not the list or the filter.
            await NavigateAsync<PdfViewerViewModel, PdfViewerViewModel.Data>(new PdfViewerViewModel.Data(_model.Id, Title));
        }
        #endregion
    }
}
