/*
 * Code-behind for a Xamarin.Forms content view whose layout comes from XAML compiled at build
 * time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineVio.Core.Views.Pages.Projects.MeasurementData
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MeasurementPicturesGridCollectionView : ContentView
    {
        public MeasurementPicturesGridCollectionView()
        {
            // Builds the view's XAML content; its named elements stay unset until this call
            // returns.
            InitializeComponent();
        }
    }
}
