// Stand-in for MvvmCross.Forms (not served here): the interfaces of a Forms page with a view model,
// and AdaptForBinding.
using MvvmCross.Binding.BindingContext;
using MvvmCross.Forms.Views.Base;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using Xamarin.Forms;

namespace MvvmCross.Forms.Views
{
    public interface IMvxElement : IMvxView, IMvxBindingContextOwner
    {
    }

    public interface IMvxElement<TViewModel> : IMvxElement, IMvxView<TViewModel>
        where TViewModel : class, IMvxViewModel
    {
    }

    public interface IMvxPage : IMvxElement
    {
    }

    public interface IMvxPage<TViewModel> : IMvxPage, IMvxElement<TViewModel>
        where TViewModel : class, IMvxViewModel
    {
    }

    public static class MvxElementExtensions
    {
        /// <summary>
        /// Keeps the MvvmCross binding context's DataContext equal to the Forms BindingContext.
        /// </summary>
        public static void AdaptForBinding(this IMvxEventSourcePage element)
        {
            element.BindingContextChangedCalled += (sender, args) =>
            {
                if (sender is IMvxBindingContextOwner owner && sender is BindableObject bindable)
                {
                    owner.BindingContext.DataContext = bindable.BindingContext;
                }
            };
        }
    }
}
