/*
 * A Grid whose layout comes from its paired XAML markup, compiled ahead of time by the attribute.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineVio.Core.Views.Pages.Projects.MeasurementData
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MeasurementDataExtendedHeaderView : Grid
    {
        public MeasurementDataExtendedHeaderView()
        {
            // Builds the elements declared in the XAML; without this call the grid stays empty.
            InitializeComponent();
        }
    }
}
