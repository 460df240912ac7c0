/*
 * Forwards each list tap to the view model's TrySelectItem and clears the list's selection. On
 * phones it shows a rotate prompt instead of the data view whenever the page is taller than it is
 * wide.
 */
using Seldenor.FormsKit;
using BrineVio.Core.ViewModels.Projects.ProjectData;
using BrineVio.Core.ViewModels.Projects.ProjectData.Items;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;

namespace BrineVio.Core.Views.Pages.Projects.ProjectData
{
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, WrapInNavigationPage = true)]
    public partial class ProjectDataPage : MvxContentPage<ProjectDataViewModel>
    {
        private readonly bool _isPhone;

        public ProjectDataPage ()
        {
            InitializeComponent ();

            _isPhone = this.IsPhone();
        }

        private void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem is null)
                return;

            var selectedItem = e.SelectedItem;
            ((ListView)sender).SelectedItem = null;

            if (selectedItem is ProjectDataListItemViewModelBase vm)
                ViewModel.TrySelectItem(vm);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // Non-positive sizes are skipped. For example, 800x400 shows the data view, 400x800
            // shows the prompt, and a square size shows the data view.
            if (_isPhone && width > 0 && height > 0)
            {
                if (height > width)
                {
                    projectDataPhoneView.IsVisible = false;
                    pleaseRotatePhoneView.IsVisible = true;
                }
                else
                {
                    pleaseRotatePhoneView.IsVisible = false;
                    projectDataPhoneView.IsVisible = true;
                }
            }

            base.OnSizeAllocated(width, height);
        }
    }
}
