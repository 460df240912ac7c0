/*
 * Handles taps in the menu list by sending the tapped entry's type to the view model and then
 * closing the surrounding flyout.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using BrineVio.Core.ViewModels.Main;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineVio.Core.Views.Pages.Main
{
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, WrapInNavigationPage = false, Position = MasterDetailPosition.Master)]
    public partial class MainMenuPage : MvxContentPage<MainMenuViewModel>
    {
        public MainMenuPage()
        {
            InitializeComponent();
        }

        void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem;
            if (item == null)
                return;
            ((ListView)sender).SelectedItem = null;

            if (item is MainMenuItemViewModel viewModelMenu)
            {
                ViewModel.ActivateMenuItem(viewModelMenu.Type);

                // The flyout is closed only when the direct parent is a FlyoutPage.
                if (this.Parent is FlyoutPage masterDetailPage)
                    masterDetailPage.IsPresented = false;
            }
        }
    }
}
