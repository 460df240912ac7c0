/*
 * Strongly typed popup page whose ViewModel hides the untyped one with a cast, and which can
 * create a fluent binding set that targets this page.
 */
using MvvmCross.Binding.BindingContext;
using MvvmCross.Forms.Views;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace BrineVio.Core.Views
{
    public class MvxPopupPage<TViewModel>
        : MvxPopupPage
            , IMvxPage<TViewModel>
            , IMvxElement<TViewModel>
        where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            // Throws InvalidCastException when the data context is a view model of another type;
            // null stays null.
            get { return (TViewModel) base.ViewModel; }
            set { base.ViewModel = value; }
        }

        public MvxFluentBindingDescriptionSet<IMvxElement<TViewModel>, TViewModel>
            CreateBindingSet()
        {
            return this.CreateBindingSet<IMvxElement<TViewModel>, TViewModel>();
        }
    }
}
