using BrineVio.Core.ViewModels.Formula;

using Xamarin.Forms.Xaml;

namespace BrineVio.Core.Views.Pages.Formula
{
    /// <summary>
    /// Calculator dialog: the formula and its result on top, the keys below. Each key sends its
    /// CalculatorKey name to KeyPressCommand.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FormulaEditorPage : MvxPopupPage<FormulaEditorViewModel>
    {
        public FormulaEditorPage()
        {
            InitializeComponent();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // Skips the zero or negative sizes of early layout passes. Narrow screens get 90% of
            // their width, e.g. 360 gives 324.
            if (width > 0 && height > 0)
            {
                frameContent.WidthRequest = width > 450 ? 400 : width * 0.9;
            }

            base.OnSizeAllocated(width, height);
        }
    }
}
