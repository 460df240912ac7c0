/*
 * A phone page, shown in the detail pane and wrapped in a navigation page, for the measurement
 * view model; its soft back button closes through the view model's close command.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross.ViewModels;
using Rg.Plugins.Popup.Pages;
using BrineVio.Core.Services;
using BrineVio.Core.ViewModels.Projects.MeasurementData;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineVio.Core.Views.Pages.Projects.MeasurementData
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, WrapInNavigationPage = true, Position = MasterDetailPosition.Detail)]
    public partial class MeasurementDataPhonePage : MvxContentPage<MeasurementViewModel>, ISoftBackButtonInterceptor
    {
        public MeasurementDataPhonePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The title is read from the view model's resources on each access.
        /// </summary>
        public string SoftBackButtonTitle { get => ViewModel.Resources["MeasurementDataPageButtonClose"]; }

        public void OnSoftBackButtonPressed()
            => ViewModel.CloseCommand.Execute(null);

        private void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection below raises ItemSelected again with a null item, so this
            // return ends that second call.
            if (e.SelectedItem == null) return;
            ((ListView)sender).SelectedItem = null;
        }
    }
}
