/*
 * Popup page for DrawingViewModel that, once its view model is set, gives that model a delegate
 * for saving the drawing.
 */
using Seldenor.DrawingView.Core;
using BrineVio.Core.ViewModels.Drawing;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineVio.Core.Views.Pages.Drawing
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DrawingPage : MvxPopupPage<DrawingViewModel>
    {
        public DrawingPage()
        {
            InitializeComponent();
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            // The lambda reads the XAML-named drawingView on each call and passes both arguments
            // to its JpegSaveInvoker.
            ViewModel.ImageSaveInvoker = (s, q) => drawingView.JpegSaveInvoker(s, q);
        }
    }
}
