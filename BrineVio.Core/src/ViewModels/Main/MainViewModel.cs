/*
 * Root view model that builds the master-detail layout once, on its first appearance, by
 * navigating to the side menu and then to the project list. Later appearances do nothing.
 */
using MvvmCross.Navigation;
using BrineVio.Core.Adapters;
using System;
using MvvmCross.ViewModels;
using Microsoft.Extensions.Logging;
using BrineVio.Core.Services.UserAuth;
using BrineVio.Core.ViewModels.Projects;
using BrineVio.Core.Services.Azure;

namespace BrineVio.Core.ViewModels.Main
{
    public sealed class MainViewModel : ViewModelBase
    {
        #region Memebers

        private readonly IUserAuthService _userAuthService;
        private readonly IAzureSyncService _azureSyncService;
        /// <summary>
        /// True until the first ViewAppearing call, so the layout navigation runs once per
        /// instance.
        /// </summary>
        private bool _isFirstAppearing;

        #endregion

        #region Ctors

        public MainViewModel(ILocaleAdapter localizeAdapter,
                             IExtendedUserDialogs dialogs,
                             IMvxNavigationService navigationService,
                             ILoggerFactory logProvider,
                             IUserAuthService userAuthService,
                             IAzureSyncService azureSyncService)
            : base(localizeAdapter, dialogs, navigationService, logProvider)
        {
            _userAuthService = userAuthService;
            _azureSyncService = azureSyncService;
            _isFirstAppearing = true;
        }

        #endregion

        #region Methods
        private void RequestMasterDetail()
        {
            // The menu page is opened first and the project list after it; the call returns
            // without waiting for either navigation.
            MvxNotifyTask.Create(async () =>
            {
                await this.NavigateAsync<MainMenuViewModel>();
                await this.NavigateAsync<ProjectListViewModel>();
            });
        }

        #endregion

        #region Event handlers

        public override void ViewAppearing()
        {
            base.ViewAppearing();

            if (_isFirstAppearing)
            {
                // Cleared before navigating, so an appearance during navigation does not start it
                // a second time.
                _isFirstAppearing = false;
                RequestMasterDetail();
            }
        }

        #endregion
    }
}
