/*
 * A Grid whose children come from its compiled XAML, which the constructor loads through
 * InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineVio.Core.Views.Pages.Projects.ProjectData.Items
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProjectDataHeaderView : Grid
    {
        public ProjectDataHeaderView()
        {
            InitializeComponent();
        }
    }
}
