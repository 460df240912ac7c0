/*
 * Forwards list taps and delete-menu actions on this detail page to commands of its
 * ProjectListViewModel, passing the chosen ProjectListItemViewModel.
 */
using Xamarin.Forms;
using BrineVio.Core.Views;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using BrineVio.Core.ViewModels.Projects;

namespace BrineVio.Core.Views.Pages.Projects
{
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, NoHistory = true, WrapInNavigationPage = true)]
    public partial class ProjectListPage : MvxContentPage<ProjectListViewModel>
    {
        public ProjectListPage()
        {
            InitializeComponent();
        }

        private void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection below raises this event again with a null item, which this
            // check ignores.
            if (e.SelectedItem == null)
                return;

            var item = e.SelectedItem;
            ((ListView)sender).SelectedItem = null;

            // Items of other types are still deselected but run no command.
            if (item is ProjectListItemViewModel projectArgs)
            {
                ViewModel.SelectItemCommand.Execute(projectArgs);
            }
        }

        private void Handle_DeleteClicked(object sender, System.EventArgs e)
        {
            // The menu item's CommandParameter carries the row's view model; anything else is
            // ignored.
            if (((MenuItem)sender).CommandParameter is ProjectListItemViewModel item)
            {
                ViewModel.DeleteItemCommand.Execute(item);
            }
        }
    }
}
