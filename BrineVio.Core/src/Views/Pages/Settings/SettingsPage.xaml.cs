/*
 * Settings page code-behind, shown as the master-detail detail pane without history and wrapped in
 * a navigation page; it narrows its grid on each resize.
 */
using System;
using Xamarin.Forms.Xaml;

namespace BrineVio.Core.Views.Pages.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvvmCross.Forms.Presenters.Attributes.MvxMasterDetailPagePresentation(MvvmCross.Forms.Presenters.Attributes.MasterDetailPosition.Detail, Position = MvvmCross.Forms.Presenters.Attributes.MasterDetailPosition.Detail, NoHistory = true, WrapInNavigationPage = true)]
    public partial class SettingsPage : MvvmCross.Forms.Views.MvxContentPage<BrineVio.Core.ViewModels.Settings.SettingsViewModel>
    {
        public SettingsPage()
        {
            InitializeComponent();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // Leaves 24 units of margin and caps at 640, e.g. width 400 gives 376 and width 1000
            // gives 640.
            grid.WidthRequest = Math.Min(width - 24, 640);
            base.OnSizeAllocated(width, height);
        }
    }
}
