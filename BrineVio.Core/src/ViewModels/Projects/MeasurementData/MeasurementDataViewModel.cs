/*
 * Backs a list of measurement entries for one project record: edits, deletions and new entries are
 * kept in memory, written through IProjectsService by SaveChangesAsync, and then synced with Azure
 * tables. RefreshAsync is the main cycle: it saves pending changes, optionally syncs, reloads
 * every entry from the service and re-raises CurrentSum. The item commands come in through
 * IMeasurementDataCommands, and each one except the item-changed notifier is disabled while IsBusy
 * is set. Prepare must run before CreatorViewModel or IsBusy is touched, because building the
 * creator reads the prepared model.
 */
using Acr.UserDialogs;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using BrineVio.Core.Adapters;
using BrineVio.Core.Helpers;
using BrineVio.Core.Models.Azure;
using BrineVio.Core.Models.Base;
using BrineVio.Core.Models.Projects.MeasurementData;
using BrineVio.Core.Services.Azure;
using BrineVio.Core.Services.Calculator;
using BrineVio.Core.Services.Projects;
using BrineVio.Core.ViewModels.Formula;
using BrineVio.Core.ViewModels.Speech;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace BrineVio.Core.ViewModels.Projects.MeasurementData
{
    public class MeasurementDataViewModel : ViewModelBase<ProjectDataTableModel>,
                                            IMeasurementDataCommands
    {
        readonly IAzureSyncService _azureSyncService;
        readonly IProjectsService _projectsService;
        readonly IDeviceInfoAdapter _deviceInfoAdapter;
        readonly IVirtualKeyboardAdapter _keyboardAdapter;
        readonly ISettingsAdapter _settingsAdapter;
        readonly ICalculatorEngine _calculatorEngine;

        ProjectDataTableModel _model;

        /// <summary>
        /// Once set to true, this flag stays true in this class; SaveChangesAsync only syncs after
        /// saving when it is set.
        /// </summary>
        bool _azureModelChanged;
        public bool AzureModelChanged
        {
            get { return _azureModelChanged; }
            set { SetProperty(ref _azureModelChanged, value); }
        }

        /// <summary>
        /// Entries whose quantity text does not parse count as zero, so the texts "3", "abc" and
        /// "4" sum to 7.
        /// </summary>
        public decimal CurrentSum =>
            MeasurementDataList
                .Select(md => DecimalExtensions.TryParse(md.QuantityStr, out decimal quantity) ? quantity : decimal.Zero)
                .Sum();

        /// <summary>
        /// Ids of stored entries removed from the list; they are deleted only on the next
        /// SaveChangesAsync.
        /// </summary>
        readonly IList<string> _itemsToBeDeleted = new List<string>();

        public MeasurementDataViewModel(ILocaleAdapter localeAdapter,
                                        IExtendedUserDialogs dialogs,
                                        IMvxNavigationService navigationService,
                                        ILoggerFactory loggerFactory,
                                        IAzureSyncService azureSyncService,
                                        IProjectsService projectsService,
                                        IDeviceInfoAdapter deviceInfoAdapter,
                                        IVirtualKeyboardAdapter keyboardAdapter,
                                        ISettingsAdapter settingsAdapter,
                                        ICalculatorEngine calculatorEngine)
            : base(localeAdapter, dialogs, navigationService, loggerFactory)
        {
            _azureSyncService = azureSyncService;
            _projectsService = projectsService;
            _deviceInfoAdapter = deviceInfoAdapter;
            _keyboardAdapter = keyboardAdapter;
            _settingsAdapter = settingsAdapter;
            _calculatorEngine = calculatorEngine;
        }

        public override void Prepare(ProjectDataTableModel parameter)
        {
            // Later members such as SyncAzureTablesAsync and CreatorViewModel read _model without
            // a null check, so a missing parameter fails here instead.
            _model = parameter ?? throw new ArgumentNullException(nameof(parameter));
        }

        ICommand IMeasurementDataCommands.DeleteCommand => DeleteCommand;
        ICommand IMeasurementDataCommands.EditFormulaCommand => EditFormulaCommand;
        ICommand IMeasurementDataCommands.ItemChangedNotifierCommand => ItemChangedNotifierCommand;
        ICommand IMeasurementDataCommands.AzureSyncCommand => AzureSyncCommand;
        ICommand IMeasurementDataCommands.MarkAsSyncedCommand => MarkItemSyncedAzureCommand;
        ICommand IMeasurementDataCommands.RecordSpeechCommand => RecordSpeechForItemCommand;

        /// <summary>
        /// Setting this also builds CreatorViewModel if needed, so it must not be set before
        /// Prepare.
        /// </summary>
        public override bool IsBusy
        {
            set
            {
                // The creator panel shares the busy state, so it cannot add entries during a save
                // or sync.
                CreatorViewModel.IsBusy = base.IsBusy = value;

                // Re-evaluates each command's "not busy" condition so bound controls enable or
                // disable at once.
                DeleteCommand.RaiseCanExecuteChanged();
                EditFormulaCommand.RaiseCanExecuteChanged();
                ItemChangedNotifierCommand.RaiseCanExecuteChanged();
                AzureSyncCommand.RaiseCanExecuteChanged();
                MarkItemSyncedAzureCommand.RaiseCanExecuteChanged();
                RecordSpeechForItemCommand.RaiseCanExecuteChanged();
            }

            get => base.IsBusy;
        }

        // data
        ObservableCollection<MeasurementDataListItemViewModel> _measurementDataList;
        public ObservableCollection<MeasurementDataListItemViewModel> MeasurementDataList =>
            _measurementDataList ?? (_measurementDataList = new ObservableCollection<MeasurementDataListItemViewModel>());


        // commands
        ICommand _refreshCommand;
        public ICommand RefreshCommand
        {
            get => _refreshCommand ?? (_refreshCommand = new MvxAsyncCommand(async () =>
            {
                await RefreshAsync(preSync: true);
            }));
        }

        MvxCommand<MeasurementDataListItemViewModel> _deleteCommand;
        public MvxCommand<MeasurementDataListItemViewModel> DeleteCommand =>
            _deleteCommand ?? (_deleteCommand = new MvxCommand<MeasurementDataListItemViewModel>(DeleteItem, arg => !IsBusy));

        MvxAsyncCommand<MeasurementDataListItemViewModel> _editFormulaCommand;
        MvxAsyncCommand<MeasurementDataListItemViewModel> EditFormulaCommand =>
            _editFormulaCommand ?? (_editFormulaCommand = new MvxAsyncCommand<MeasurementDataListItemViewModel>(async arg => await EditFormulaInItemAsync(arg), arg => !IsBusy));

        MvxCommand _itemChangedNotifierCommand;
        MvxCommand ItemChangedNotifierCommand =>
            _itemChangedNotifierCommand ?? (_itemChangedNotifierCommand = new MvxCommand(Handle_ItemChanged));

        MvxAsyncCommand<MeasurementDataListItemViewModel> _azureSyncCommand;
        MvxAsyncCommand<MeasurementDataListItemViewModel> AzureSyncCommand =>
            _azureSyncCommand ?? (_azureSyncCommand = new MvxAsyncCommand<MeasurementDataListItemViewModel>(async arg => await SyncWithAzureAsync(arg), arg => !IsBusy));

        MvxCommand<MeasurementDataListItemViewModel> _markItemSyncedAzureCommand;
        MvxCommand<MeasurementDataListItemViewModel> MarkItemSyncedAzureCommand =>
            _markItemSyncedAzureCommand ?? (_markItemSyncedAzureCommand = new MvxCommand<MeasurementDataListItemViewModel>(MarkItemSynced, arg => !IsBusy));

        MvxAsyncCommand<MeasurementDataListItemViewModel> _recordSpeechForItemCommand;
        MvxAsyncCommand<MeasurementDataListItemViewModel> RecordSpeechForItemCommand =>
            _recordSpeechForItemCommand ?? (_recordSpeechForItemCommand = new MvxAsyncCommand<MeasurementDataListItemViewModel>(async arg => await RecordSpeechForItemAsync(arg), arg => !IsBusy));

        public ICommand _createNewCommand;
        public ICommand CreateNewCommand =>
            _createNewCommand ?? (_createNewCommand = new MvxCommand(CreateNewItem));


        // new item info
        MeasurementDataCreatorViewModel _creatorViewModel;
        public MeasurementDataCreatorViewModel CreatorViewModel =>
            _creatorViewModel ?? (_creatorViewModel = new MeasurementDataCreatorViewModel(LocaleAdapter,
                                                                                          _settingsAdapter,
                                                                                          Dialogs,
                                                                                          _calculatorEngine,
                                                                                          NavigationService,
                                                                                          LoggerFactory,
                                                                                          CreateNewCommand,
                                                                                          _model.GetMeasurementDataCreatorMode()));

        MeasurementDataEditorMode? _editorMode;
        public MeasurementDataEditorMode EditorMode
        {
            // The mode is read from settings on first access and cached; later reads do not go
            // back to settings.
            get => _editorMode ?? (_editorMode = _settingsAdapter.MeasurementDataEditorMode).Value;
            set
            {
                // Settings are written only when the value actually changes.
                if (SetProperty(ref _editorMode, value))
                {
                    _settingsAdapter.MeasurementDataEditorMode = value;
                }
            }
        }


        // methods
        public async Task RefreshAsync(bool preSync = false, bool postSync = false)
        {
            IsBusy = true;
            try
            {
                // Saving comes first because the list is cleared below, which would drop any
                // unsaved edits and deletions.
                await SaveChangesAsync();

                if (preSync)
                {
                    // A pre-sync pulls remote changes into local storage before the reload reads
                    // from it.
                    await SyncAzureTablesAsync();
                }

                MeasurementDataList.Clear();

                IEnumerable<MeasurementDataListItemViewModel> toBeAdded = null;

                // Only the fetch runs on a worker thread; the Select below is deferred, so the
                // item view models are built in the foreach on the calling thread.
                await Task.Run(async () =>
                {
                    var data = await _projectsService.GetAllMeasurementDataAsync(_model.Id);

                    if (data != null)
                    {
                        toBeAdded = data
                            .OrderBy(md => md.SavedDate)
                            .Select(md =>
                            {
                                // Only unsynced entries are handed this view model, the other
                                // overload leaves it out.
                                return md.Synced
                                    ? new MeasurementDataListItemViewModel(LocaleAdapter,
                                                                           _deviceInfoAdapter,
                                                                           md,
                                                                           _keyboardAdapter,
                                                                           _calculatorEngine)
                                    : new MeasurementDataListItemViewModel(LocaleAdapter,
                                                                           _deviceInfoAdapter,
                                                                           _keyboardAdapter,
                                                                           _calculatorEngine,
                                                                           md,
                                                                           this);
                            });
                    }
                });

                if (toBeAdded != null)
                {
                    foreach (var vm in toBeAdded)
                    {
                        MeasurementDataList.Add(vm);
                    }
                }

                // The list was rebuilt without per-item notifications for the sum, so the total is
                // refreshed once here.
                await RaisePropertyChanged(nameof(CurrentSum));

                // Unlike SaveChangesAsync's own postSync, this sync runs whether or not
                // AzureModelChanged is set.
                if (postSync)
                {
                    await SyncAzureTablesAsync();
                }
            }
            finally
            {
                // Reset on every path, so a failed save, sync or fetch leaves the commands usable.
                IsBusy = false;
            }
        }

        public async Task SaveChangesAsync(bool postSync = false)
        {
            var changed = MeasurementDataList
                .Where(vm => vm.WasChanged)
                .ToList();

            // With no edits and no pending deletions there is nothing to write, and any requested
            // post-sync is skipped as well.
            if (!changed.Any() && !_itemsToBeDeleted.Any())
            {
                return;
            }

            // delete first
            foreach (var idToBeDeleted in _itemsToBeDeleted)
            {
                await _projectsService.DeleteMeasurementDataAsync(idToBeDeleted);
                AzureModelChanged = true;
            }
            _itemsToBeDeleted.Clear();

            // create updates and new items
            foreach (var item in changed)
            {
                // A null Model marks an entry that exists only in the list and still needs a
                // stored record.
                var model = item.Model;

                var formula = item.FormulaNormalized;

                if (model == null)
                {
                    // A new entry whose quantity text does not parse is not stored at all.
                    if (DecimalExtensions.TryParse(item.QuantityStr, out decimal quantity))
                    {
                        var createdModel = await _projectsService.CreateMeasurementDataAsync(_model,
                                                                                             item.Text,
                                                                                             quantity,
                                                                                             formula,
                                                                                             item.Date);

                        // The flag is raised only if the service returned a created record.
                        AzureModelChanged = AzureModelChanged || (createdModel != null);
                    }

                    continue;
                }

                // Each field is compared to the stored value so that unchanged entries cause no
                // update call, even when WasChanged is true.
                bool someChange = false;

                if (model.Text != item.Text)
                {
                    model.Text = item.Text;
                    someChange = true;
                }

                // An unparseable quantity keeps the stored amount while the other fields can still
                // be updated.
                if (DecimalExtensions.TryParse(item.QuantityStr, out decimal qty) && (model.Menge != qty))
                {
                    model.Menge = qty;
                    someChange = true;
                }

                if (model.Formel != formula)
                {
                    model.Formel = formula;
                    someChange = true;
                }

                if (model.SavedDate != item.Date)
                {
                    model.SavedDate = item.Date;
                    someChange = true;
                }

                // A mark-as-synced request sets Synced on the stored record, and the next reload
                // then builds the entry with the synced overload.
                if (item.MarkAsSyncedRequested)
                {
                    model.Synced = true;
                    someChange = true;
                }

                if (someChange)
                {
                    await _projectsService.UpdateMeasurementDataAsync(model);
                    AzureModelChanged = true;
                }
            }

            // Runs only when something was deleted, created or updated here or flagged earlier by
            // the UI.
            if (postSync && AzureModelChanged)
            {
                await SyncAzureTablesAsync();
            }
        }

        Task SyncAzureTablesAsync()
        {
            // The filter is built from the project's Id and Nr, and only the measurement-data and
            // project tables are synced.
            return _azureSyncService.SyncTablesAsync(_settingsAdapter.GetAzureSyncFilter(_model.Id, _model.Nr),
                                                     typeof(ProjectMeasurementDataTableModel),
                                                     typeof(ProjectDataTableModel));
        }

        void DeleteItem(MeasurementDataListItemViewModel vm)
        {
            // The command already checks IsBusy; this guard also covers direct calls.
            if (IsBusy)
            {
                return;
            }

            // Entries that were never stored are just dropped from the list with nothing queued.
            if (vm.Model != null) _itemsToBeDeleted.Add(vm.Model.Id);

            MeasurementDataList.Remove(vm);
            RaisePropertyChanged(nameof(CurrentSum));

            AzureModelChanged = true;
        }

        async Task EditFormulaInItemAsync(MeasurementDataListItemViewModel vm)
        {
            if (IsBusy)
            {
                return;
            }

            // The entry stays selected while the formula editor is open.
            vm.IsSelected = true;

            var result = await NavigationService
                .Navigate<FormulaEditorViewModel, RefWrapper<string>, FormulaEditorViewModel.Result>(new RefWrapper<string>(vm.Formula.RevertNormalizedFormula()));

            vm.IsSelected = false;

            // A null result means the editor returned nothing, and the entry keeps its formula.
            if (result != null)
            {
                vm.SetFormula(result.Formula, result.Value);
            }

            // The flag is raised even when the editor returned no result.
            AzureModelChanged = true;
        }

        void CreateNewItem()
        {
            if (IsBusy)
            {
                return;
            }

            // Without a parseable quantity the creator input stays as it is and nothing is added.
            if (!DecimalExtensions.TryParse(CreatorViewModel.NewQuantityStr, out decimal qty))
            {
                return;
            }

            // The formula is normalized here so it is in the same form as FormulaNormalized, which
            // SaveChangesAsync stores.
            MeasurementDataList
                .Add(new MeasurementDataListItemViewModel(LocaleAdapter,
                                                          _deviceInfoAdapter,
                                                          _keyboardAdapter,
                                                          _calculatorEngine,
                                                          CreatorViewModel.NewText,
                                                          CreatorViewModel.NewFormula.ToNormalizedFormula(),
                                                          qty,
                                                          CreatorViewModel.NewDate,
                                                          this));

            RaisePropertyChanged(nameof(CurrentSum));

            // The creator is cleared only after the entry has been added.
            CreatorViewModel.Clear();

            AzureModelChanged = true;
        }

        void MarkItemSynced(MeasurementDataListItemViewModel vm)
        {
            // A second tap on an entry already requested as synced cancels the request.
            if (vm.MarkAsSyncedRequested)
            {
                // revert the option
                vm.MarkAsSyncedRequested = false;

                // The toast names the entry when it has text and uses the generic message
                // otherwise.
                var notMarkedText = string.IsNullOrEmpty(vm.Text)
                    ? Resources["MeasurementDataPageToastItemNotMarkedSynced"]
                    : string.Format(Resources["MeasurementDataPageToastItemXNotMarkedSynced"], vm.Text);

                Dialogs.Toast(new ToastConfig(notMarkedText));
            }
            else
            {
                // mark as synced
                vm.MarkAsSyncedRequested = true;
                // WasChanged makes SaveChangesAsync include this entry so the Synced flag reaches
                // storage.
                vm.WasChanged = AzureModelChanged = true;

                var markedText = string.IsNullOrEmpty(vm.Text)
                    ? Resources["MeasurementDataPageToastItemMarkedSynced"]
                    : string.Format(Resources["MeasurementDataPageToastItemXMarkedSynced"], vm.Text);

                Dialogs.Toast(new ToastConfig(markedText));
            }
        }

        async Task SyncWithAzureAsync(MeasurementDataListItemViewModel vm)
        {
            Dialogs.Toast(new ToastConfig(Resources["MeasurementDataPageToastSyncing"]));

            // Saves, reloads and then syncs, so local edits are written before the upload; the
            // tapped entry itself is not used.
            await RefreshAsync(preSync: false, postSync: true);
        }

        async Task RecordSpeechForItemAsync(MeasurementDataListItemViewModel vm)
        {
            var result = await base.NavigateAsync<SpeechToTextViewModel, string>();

            // A null or empty transcription leaves the entry's text unchanged.
            if (!string.IsNullOrEmpty(result))
            {
                vm.Text = result;
            }
        }

        /// <summary>
        /// Runs when an entry reports an edit, so the total and the sync flag follow inline
        /// changes.
        /// </summary>
        void Handle_ItemChanged()
        {
            AzureModelChanged = true;
            RaisePropertyChanged(nameof(CurrentSum));
        }
    }
}
