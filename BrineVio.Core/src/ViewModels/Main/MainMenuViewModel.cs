/*
 * Side-menu view model that holds the menu entries, shows the signed-in user's name and id from
 * settings, and keeps one entry selected while navigating to its page. Initialize marks the
 * project list entry as selected without navigating. ActivateMenuItem clears the other selections,
 * selects the requested entry and navigates to its view model. A request for the entry that is
 * already selected is ignored.
 */
using BrineVio.Core.Adapters;
using System.Collections.Generic;
using System.Threading.Tasks;
using MvvmCross.Navigation;
using BrineVio.Core.ViewModels.Projects;
using System.Collections.ObjectModel;
using System.Linq;
using MvvmCross.ViewModels;
using Microsoft.Extensions.Logging;
using BrineVio.Core.ViewModels.Settings;

namespace BrineVio.Core.ViewModels.Main
{
    public class MainMenuViewModel : ViewModelBase
    {
        #region Memebers

        private readonly ISettingsAdapter _settingsAdapter;
        /// <summary>
        /// Filled once in the constructor with one item per type; GetMenuItem relies on each type
        /// being present.
        /// </summary>
        public readonly IList<MainMenuItemViewModel> _menuItems;

        #endregion

        #region Properties

        /// <summary>
        /// Backed by an ObservableCollection, so a bound list sees additions and removals.
        /// </summary>
        public IList<MainMenuItemViewModel> MenuItems => _menuItems;

        public string Username => _settingsAdapter.UserFullName;

        /// <summary>
        /// The email label shows the user id kept in settings.
        /// </summary>
        public string Email => _settingsAdapter.UserId;

        #endregion

        #region Ctors

        public MainMenuViewModel(ILocaleAdapter localizeAdapter,
                                 IExtendedUserDialogs dialogs,
                                 IMvxNavigationService navigationService,
                                 ILoggerFactory logProvider,
                                 ISettingsAdapter settingsAdapter)
            : base(localizeAdapter, dialogs, navigationService, logProvider)
        {
            _settingsAdapter = settingsAdapter;

            _menuItems = new ObservableCollection<MainMenuItemViewModel>()
            {
                new MainMenuItemViewModel(LocaleAdapter, MainMenuItemViewModel.Types.ProjectList),
                new MainMenuItemViewModel(LocaleAdapter, MainMenuItemViewModel.Types.Settings),
            };
        }

        #endregion

        #region Methods

        /// <summary>
        /// First throws InvalidOperationException when no item has the requested type.
        /// </summary>
        private MainMenuItemViewModel GetMenuItem(MainMenuItemViewModel.Types type) =>
            _menuItems.First(mi => mi.Type == type);

        public void ActivateMenuItem(MainMenuItemViewModel.Types type)
        {
            // Wrapped in MvxNotifyTask, so the caller returns before navigation finishes.
            MvxNotifyTask.Create(async () =>
            {
                var mi = GetMenuItem(type);
                // Re-selecting the current entry does nothing, which avoids navigating to the same
                // page again.
                if (mi.IsSelected)
                {
                    return;
                }

                foreach (var item in _menuItems)
                {
                    if (item.IsSelected)
                    {
                        item.IsSelected = false;
                    }
                }


                // Only the two handled types are selected here; any other type leaves every entry
                // deselected.
                switch (type)
                {
                    case MainMenuItemViewModel.Types.ProjectList:
                        {
                            mi.IsSelected = true;
                            await this.NavigateAsync<ProjectListViewModel>();
                            break;
                        }
                    case MainMenuItemViewModel.Types.Settings:
                        {
                            mi.IsSelected = true;
                            await this.NavigateAsync<SettingsViewModel>();
                            break;
                        }
                }

            });
        }

        public override Task Initialize()
        {
            // Sets the initial highlight to the project list, matching the detail page
            // MainViewModel opens first.
            GetMenuItem(MainMenuItemViewModel.Types.ProjectList).IsSelected = true;
            return base.Initialize();
        }


        #endregion
    }
}
