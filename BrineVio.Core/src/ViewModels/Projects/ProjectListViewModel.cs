/*
 * Shows the projects from the project service, sorted by order number and narrowed by the Filter
 * text. _fullProjectsList holds every loaded row and ProjectsList is the filtered copy that
 * DoFilter rebuilds, renumbering rows so the shading alternates by visible position. Refresh can
 * first sync pictures and tables with Azure, and IsBusy, held during a refresh, makes select and
 * delete do nothing. Deleting asks for confirmation, removes the project's data, drops the row
 * from both lists and then syncs tables only.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using BrineVio.Core.Adapters;
using BrineVio.Core.Models.Azure;
using BrineVio.Core.Models.Azure.Filters;
using BrineVio.Core.Services.Azure;
using BrineVio.Core.Services.Projects;
using BrineVio.Core.ViewModels.Projects.ProjectData;

namespace BrineVio.Core.ViewModels.Projects
{
    public class ProjectListViewModel : ViewModelBase
    {
        /// <summary>
        /// Milliseconds a refresh lasts at least, so the busy state stays visible even when loading
        /// is quick.
        /// </summary>
        private const int MinimalRefreshingTime = 1000;

        private readonly IAzureSyncService _azureSyncService;
        private readonly IProjectsService _projectsService;
        private readonly IProjectFacade _projectFacade;
        private readonly ISettingsAdapter _settingsAdapter;

        private ICommand _refreshCommand;

        /// <summary>
        /// Created on first use; passing true makes a user refresh sync with Azure before
        /// reloading.
        /// </summary>
        public ICommand RefreshCommand => _refreshCommand ??
                                          (_refreshCommand = new ExtendedMvxAsyncCommand(async () => await RefreshAsync(true)));


        /// <summary>
        /// Null when the service returned null; a row removed here does not return on the next
        /// filter.
        /// </summary>
        private IList<ProjectListItemViewModel> _fullProjectsList;
        private ObservableCollection<ProjectListItemViewModel> _projectsList;

        public ObservableCollection<ProjectListItemViewModel> ProjectsList
        {
            get => _projectsList;
            set => SetProperty(ref _projectsList, value);
        }

        public string _filter;

        /// <summary>
        /// Each change rebuilds ProjectsList as a new collection rather than editing the current
        /// one.
        /// </summary>
        public string Filter
        {
            get => _filter;
            set
            {
                SetProperty(ref _filter, value);
                DoFilter();
            }
        }

        public ICommand SelectItemCommand { get; }

        public ICommand DeleteItemCommand { get; }

        public ProjectListViewModel(
            ILocaleAdapter localizeAdapter,
            IExtendedUserDialogs dialogs,
            IMvxNavigationService navigationService,
            ILoggerFactory loggerFactory,
            IAzureSyncService azureSyncService,
            IProjectsService projectsService,
            IProjectFacade projectFacade,
            ISettingsAdapter settingsAdapter) : base(localizeAdapter, dialogs, navigationService, loggerFactory)
        {
            _azureSyncService = azureSyncService;
            _projectsService = projectsService;
            _projectFacade = projectFacade;
            _settingsAdapter = settingsAdapter;

            SelectItemCommand = new MvxAsyncCommand<ProjectListItemViewModel>(async arg => await OnSelectedAsync(arg));
            DeleteItemCommand = new MvxAsyncCommand<ProjectListItemViewModel>(async arg => await OnDeleteRequestedAsync(arg));
        }

        /// <summary>
        /// The first load reads local data only, without an Azure sync.
        /// </summary>
        protected override Task PostInitialize()
        {
            return RefreshAsync(false);
        }

        private async Task OnSelectedAsync(ProjectListItemViewModel project)
        {
            if (IsBusy) return;
            await NavigateAsync<ProjectDataViewModel, ProjectTableModel>(project.Model);
        }

        private async Task OnDeleteRequestedAsync(ProjectListItemViewModel project)
        {
            if (IsBusy) return;

            var confirmed = await Dialogs.ConfirmAsync(
                String.Format(Resources["ProjectListPageDialogDelete"], project.OrderNo, project.Description), 
                Resources["ProjectListPageDialogTitleDelete"], 
                Resources["ProjectListPageDialogConfirm"], 
                Resources["ProjectListPageDialogCancel"]);
            if (!confirmed) return;
            Dialogs.ShowLoading(String.Format(Resources["ProjectListPageDialogDeleting"], project.OrderNo, project.Description));
            // Removes all data under the project's key; the result carries success or an error
            // text.
            var result = await _projectFacade.DeleteAllProjectDataAsync(project.Model.PrjKey);

            if (result.IsSuccess)
            {
                // Removed from both lists, otherwise the next DoFilter would bring the deleted row
                // back.
                ProjectsList.Remove(project);
                _fullProjectsList?.Remove(project);
                // The rows below move up, so the shading is renumbered by visible position.
                var index = 0;
                foreach (var vm in ProjectsList) vm.RowIndex = index++;
                // Pictures are skipped; only tables are synced, with the loading dialog still
                // showing.
                await SyncAzureAsync(true);
                Dialogs.HideLoading();
            }
            else
            {
                Dialogs.HideLoading();
                ShowError(String.Format(Resources["ProjectListPageErrorDelete"], result.Error));
            }
        }

        private async Task RefreshAsync(bool requestSync)
        {
            var stopwatch = Stopwatch.StartNew();
            IsBusy = true;
            try
            {
                // A requested sync does pictures first, then tables, before the list is read.
                if (requestSync) await SyncAzureAsync();

                var projects = await _projectsService.GetAllProjectsAsync();

                // Builds a fresh row view model for every project, so old rows and their indexes
                // are discarded.
                _fullProjectsList = projects?.OrderBy(p => p.AuftrNr).Select(p => new ProjectListItemViewModel(LocaleAdapter, p))
                                             .ToList();

                DoFilter();

                stopwatch.Stop();
                // A load taking 300 ms waits another 700 ms; one taking 1500 ms does not wait.
                if (stopwatch.ElapsedMilliseconds < MinimalRefreshingTime)
                    await Task.Delay(MinimalRefreshingTime - (int) stopwatch.ElapsedMilliseconds);
            }
            finally
            {
                // Reset on every path, so a failed sync or load does not block selecting and
                // deleting projects.
                IsBusy = false;
            }
        }

        private void DoFilter()
        {
            if (_fullProjectsList == null)
            {
                // No loaded list gives a null ProjectsList, not an empty one.
                ProjectsList = null;
            }
            else
            {
                var index = 0;
                var filteredList =
                    _fullProjectsList.Where(vm => vm.SatisfiesTextFilter(Filter))
                                     .ToList();
                // Rows are numbered 0, 1, 2 … within the filtered list, so hidden rows leave no
                // gaps in the shading.
                filteredList.ForEach(vm => vm.RowIndex = index++);
                ProjectsList = new ObservableCollection<ProjectListItemViewModel>(filteredList);
            }
        }

        /// <summary>
        /// Reads the sync filter from settings on each call; either half can be skipped by its
        /// flag.
        /// </summary>
        private async Task SyncAzureAsync(bool ignorePictures = false, bool ignoreTables = false)
        {
            IAzureSyncFilterable filterData = _settingsAdapter.GetAzureSyncFilter();
            if (!ignorePictures) await _azureSyncService.SyncPicturesAsync(filterData);
            if (!ignoreTables) await _azureSyncService.SyncTablesAsync(filterData);
        }
    }
}
