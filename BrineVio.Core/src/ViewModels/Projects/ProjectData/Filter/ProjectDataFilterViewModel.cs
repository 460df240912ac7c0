/*
 * Edits a project data filter. Prepare copies the preliminary and advance-measurement flags from
 * the incoming ProjectDataFilterModel and wraps each gliederung entry in an item view model. The
 * toggle commands flip those flags, single items, or all items at once. ApplyFilter builds a new
 * ProjectDataFilterModel from the current state and passes it to CloseAsync, while CloseCommand
 * calls CloseAsync with no argument. Prepare has to run before the item commands act on
 * GliederungList. A null GliederungFilter leaves the list null, and the all-items handler and
 * ApplyFilter both allow for that.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Microsoft.Extensions.Logging;
using BrineVio.Core.Models.Projects;
using BrineVio.Core.Adapters;

namespace BrineVio.Core.ViewModels.Projects.ProjectData.Filter
{
    public class ProjectDataFilterViewModel : ViewModelBase<ProjectDataFilterModel, ProjectDataFilterModel>
    {
        #region Commands

        public ICommand _itemSelectedCommand;
        /// <summary>
        /// The tapped item arrives as the command parameter, and only its own IsToggled is flipped.
        /// </summary>
        public ICommand ItemSelectedCommand => _itemSelectedCommand ?? (_itemSelectedCommand = new MvxCommand<ProjectDataFilterItemViewModel>(HandleItemSelected));

        private ICommand _closeCommand;
        public ICommand CloseCommand => _closeCommand ?? (_closeCommand = new MvxAsyncCommand(async () => await CloseAsync()));

        private ICommand _selectAllCommand;
        /// <summary>
        /// Goes through the IsAllSelected setter, so the new value is also written to every item.
        /// </summary>
        public ICommand SelectAllCommand => _selectAllCommand ?? (_selectAllCommand = new MvxCommand(() => {IsAllSelected = !IsAllSelected;}));

        private ICommand _selectPreliminaryCommand;
        public ICommand SelectPreliminaryCommand => _selectPreliminaryCommand ?? (_selectPreliminaryCommand = new MvxCommand(() => {IsPreliminarySelected = !IsPreliminarySelected;}));

        private ICommand _applyCommand;
        public ICommand ApplyCommand => _applyCommand ?? (_applyCommand = new MvxCommand(ApplyFilter));
        #endregion

        #region Properties

        private IList<ProjectDataFilterItemViewModel> _gliederungList;
        public IList<ProjectDataFilterItemViewModel> GliederungList => _gliederungList;

        private bool _isAllSelected;
        public bool IsAllSelected
        {
            get => _isAllSelected;
            set
            {
                // HandleAllSelectedChanged runs on every set, even when SetProperty finds no
                // change. Because _isAllSelected starts false and Prepare does not set it, the
                // first SelectAll turns every item on. If items are then switched off one by one,
                // the next SelectAll turns every item off, and the one after that turns all of
                // them back on.
                SetProperty(ref _isAllSelected, value);
                HandleAllSelectedChanged();
            }
        }

        private bool _isPreliminarySelected;
        public bool IsPreliminarySelected
        {
            get => _isPreliminarySelected;
            set => SetProperty(ref _isPreliminarySelected, value);
        }

        private bool _includeAdvanceMeasurements;
        public bool IncludeAdvanceMeasurements
        {
            get => _includeAdvanceMeasurements;
            set => SetProperty(ref _includeAdvanceMeasurements, value);
        }

        private ICommand _toggleIncludeAdvanceMeasurementsCommand;
        public ICommand ToggleIncludeAdvanceMeasurementsCommand => _toggleIncludeAdvanceMeasurementsCommand
                                                                   ?? (_toggleIncludeAdvanceMeasurementsCommand
                                                                       = new MvxCommand(() => IncludeAdvanceMeasurements = !IncludeAdvanceMeasurements));

        public IDeviceInfoAdapter DeviceInfoAdapter { get; }

        #endregion

        #region Constructors

        public ProjectDataFilterViewModel(ILocaleAdapter localeAdapter,
                                          IExtendedUserDialogs dialogs,
                                          IMvxNavigationService navigationService,
                                          ILoggerFactory loggerFactory,
                                          IDeviceInfoAdapter deviceInfoAdapter) : base(localeAdapter, dialogs, navigationService, loggerFactory)
        {
            DeviceInfoAdapter = deviceInfoAdapter;
        }

        #endregion

        #region Inherited

        public override void Prepare(ProjectDataFilterModel parameter)
        {
            if (parameter == null)
                throw new System.ArgumentNullException(nameof(parameter));

            // The fields are written directly, so no change notifications fire while the view
            // model is prepared.
            _isPreliminarySelected = parameter.IsPreliminarySelected;
            _includeAdvanceMeasurements = parameter.IncludeAdvanceMeasurements;
            // ToList makes a list separate from the parameter's sequence. Each item copies its
            // model's values, so toggling an item leaves the parameter's models unchanged until
            // ApplyFilter builds new ones.
            _gliederungList = parameter.GliederungFilter?.Select(item => new ProjectDataFilterItemViewModel(item)).ToList();
        }

        #endregion

        #region Methods

        private void HandleItemSelected(ProjectDataFilterItemViewModel item)
        {
            item.IsToggled = !item.IsToggled;
        }

        private void HandleAllSelectedChanged()
        {
            // Skips the loop when Prepare got no gliederung entries.
            if (GliederungList == null)
                return;

            foreach (var item in GliederungList)
            {
                item.IsToggled = IsAllSelected;
            }
        }

        private void ApplyFilter()
        {
            // Each item's Model reflects its current title, index and toggle state, and the list
            // keeps the items' order. A null list stays null in the result.
            var gliderungList = _gliederungList?.Select(item => item.Model).ToList();
            var filterModel = new ProjectDataFilterModel(gliderungList, IsPreliminarySelected, IncludeAdvanceMeasurements);

            CloseAsync(filterModel);
        }
        #endregion
    }
}
