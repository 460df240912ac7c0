/*
 * Content view whose layout is declared in compiled XAML and built by this constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineVio.Core.Views.Pages.Projects.MeasurementData
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MeasurementPicturesFlexView : ContentView
    {
        public MeasurementPicturesFlexView()
        {
            // Creates the XAML-declared children; without this call the view stays empty.
            InitializeComponent();
        }
    }
}
