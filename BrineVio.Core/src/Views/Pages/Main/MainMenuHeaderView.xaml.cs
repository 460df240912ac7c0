/*
 * Loads the main menu header layout from XAML, then sets the top box view's height to 40 when the
 * OS check reports Android Lollipop or newer.
 */
using MvvmCross;
using BrineVio.Core.Adapters;
using BrineVio.Core.Models.Device;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineVio.Core.Views.Pages.Main
{
    public partial class MainMenuHeaderView : StackLayout
    {
        public MainMenuHeaderView()
        {
            // Must run before the height change, because boxViewTop only exists once the XAML has
            // been loaded.
            InitializeComponent();


            if (Mvx.IoCProvider.Resolve<IDeviceInfoAdapter>().OSInfo.IsAndroidLollipopOrNewer())
            {
                boxViewTop.HeightRequest = 40.0;
            }
        }
    }
}
