/*
 * Grid-derived header view whose layout is declared in its paired XAML markup.
 */
using Xamarin.Forms;

namespace BrineVio.Core.Views.Pages.Projects.MeasurementData
{
    public partial class MeasurementDataSimpleHeaderView : Grid
    {
        public MeasurementDataSimpleHeaderView()
        {
            // Builds the XAML-declared children; they are unavailable until this runs.
            InitializeComponent();
        }
    }
}
