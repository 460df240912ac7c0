using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Extensions;

namespace BrineVio.Core.Views.Pages.Projects.ProjectData.Creator
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MeasurementCreatorPage : MvxBottomPopupPageBase<ViewModels.Projects.ProjectData.Creator.MeasurementCreatorViewModel>
    {

    }
}
