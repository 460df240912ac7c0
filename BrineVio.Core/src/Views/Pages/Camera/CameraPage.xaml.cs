/*
 * Code-behind for a compiled-XAML popup page typed to CameraViewModel; it only loads its markup.
 */
using BrineVio.Core.ViewModels.Camera;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineVio.Core.Views.Pages.Camera
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CameraPage : MvxPopupPage<CameraViewModel>
    {
        public CameraPage()
        {
            InitializeComponent();
        }
    }
}
