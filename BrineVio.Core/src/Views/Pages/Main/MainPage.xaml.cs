/*
 * Acts as the root master-detail shell for the main view model, with a flyout that pops over the
 * content. Each time Detail is replaced, a navigation-page detail gets one black shadow.
 */
using System.Linq;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using BrineVio.Core.ViewModels.Main;
using BrineVio.Core.Views.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineVio.Core.Views.Pages.Main
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Root, NoHistory = true, WrapInNavigationPage = false)]
    public partial class MainPage : MvxMasterDetailPage<MainViewModel>
    {
        public MainPage()
        {
            InitializeComponent();
            // Popover makes the flyout overlay the detail page instead of sitting beside it.
            FlyoutLayoutBehavior = FlyoutLayoutBehavior.Popover;
        }
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Detail already holds the new page here, because the base handler has run first.
            if (propertyName == nameof(Detail))
            {
                TryAddShadow(Detail);
            }
        }

        private void TryAddShadow(Element element)
        {
            // A null or non-navigation detail is left without a shadow.
            if (element is NavigationPage page)
            {
                // Stops a page that is reused as Detail from getting a second shadow.
                if (!page.Effects.Any(e => e is ShadowEffect))
                {
                    page.Effects.Add(new ShadowEffect
                    {
                        Color = Color.Black,
                        Radius = 5.0f
                    });
                }
            }
        }
    }
}
