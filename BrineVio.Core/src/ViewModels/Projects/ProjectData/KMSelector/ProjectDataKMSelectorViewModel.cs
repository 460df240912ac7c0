/*
 * Shows a list of project data rows handed in through Prepare and lets the user pick one. Choosing
 * a row through ItemSelectedCommand closes the view and passes that row back as its result.
 * CloseCommand closes the view without passing a row. Both commands are created on first access
 * and reused afterwards.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using BrineVio.Core.Adapters;
using BrineVio.Core.ViewModels.Projects.ProjectData.Items;

namespace BrineVio.Core.ViewModels.Projects.ProjectData.KMSelector
{
    public class ProjectDataKMSelectorViewModel : ViewModelBase<IList<ProjectDataListItemViewModelBase>, ProjectDataListItemViewModelBase>
    {
        #region - Private fields -

        public ICommand _itemSelectedCommand;
        private ICommand _closeCommand;

        private IList<ProjectDataListItemViewModelBase> _projectDataList;

        #endregion

        #region - Public properties -

        public IDeviceInfoAdapter DeviceInfoAdapter { get; }

        #region - Commands -

        public ICommand ItemSelectedCommand
        {
            get
            {
                // The command parameter must be a ProjectDataListItemViewModelBase, which is the
                // row that was chosen.
                return _itemSelectedCommand ?? (_itemSelectedCommand = new MvxCommand<ProjectDataListItemViewModelBase>(HandleItemSelected));
            }
        }

        public ICommand CloseCommand
        {
            get
            {
                return _closeCommand ?? (_closeCommand = new MvxAsyncCommand(async () => await CloseAsync()));
            }
        }

        #endregion

        public IList<ProjectDataListItemViewModelBase> ProjectDataList
        {
            get
            {
                return _projectDataList;
            }
            set
            {
                SetProperty(ref _projectDataList, value);
            }
        }

        #endregion

        #region - Constructor -

        public ProjectDataKMSelectorViewModel(ILocaleAdapter localeAdapter, IExtendedUserDialogs dialogs, IMvxNavigationService navigationService, ILoggerFactory loggerFactory,
            IDeviceInfoAdapter deviceInfoAdapter) : base(localeAdapter, dialogs, navigationService, loggerFactory)
        {
            DeviceInfoAdapter = deviceInfoAdapter;
        }

        #endregion

        #region - Public methods -

        /// <inheritdoc />
        public override void Prepare(IList<ProjectDataListItemViewModelBase> parameter)
        {
            // Stores the reference that was passed in, so a null parameter leaves ProjectDataList
            // null.
            ProjectDataList = parameter;
        }

        #endregion

        #region - Private methods -

        private void HandleItemSelected(ProjectDataListItemViewModelBase item)
        {
            // Closes the view with the selected row, which the caller receives as the selector's
            // result.
            CloseAsync(item);
        }

        #endregion
    }
}
