// Stand-in for MvvmCross.Forms (not served here): a Forms ContentPage with a view model. The view
// model is the Forms BindingContext and gets the page's lifecycle calls.
using MvvmCross.Binding.BindingContext;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace MvvmCross.Forms.Views
{
    public class MvxContentPage : ContentPage, IMvxPage
    {
        private IMvxBindingContext _bindingContext;

        public object DataContext
        {
            get => ((IMvxBindingContextOwner)this).BindingContext.DataContext;
            set
            {
                base.BindingContext = value;
                ((IMvxBindingContextOwner)this).BindingContext.DataContext = value;
            }
        }

        IMvxBindingContext IMvxBindingContextOwner.BindingContext
        {
            get => _bindingContext ??= new MvxBindingContext(base.BindingContext);
            set => _bindingContext = value;
        }

        /// <summary>
        /// Setting it makes it the BindingContext, then calls OnViewModelSet and ViewCreated.
        /// </summary>
        public IMvxViewModel ViewModel
        {
            get => DataContext as IMvxViewModel;
            set
            {
                DataContext = value;
                OnViewModelSet();
                value?.ViewCreated();
            }
        }

        protected virtual void OnViewModelSet()
        {
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            ((IMvxBindingContextOwner)this).BindingContext.DataContext = base.BindingContext;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ViewModel?.ViewAppearing();
            ViewModel?.ViewAppeared();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ViewModel?.ViewDisappearing();
            ViewModel?.ViewDisappeared();
        }

        /// <summary>
        /// A page taken out of its navigation (popped, removed, replaced) is finished.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (Parent == null)
            {
                ViewModel?.ViewDestroy(true);
            }
        }
    }

    public class MvxContentPage<TViewModel> : MvxContentPage, IMvxPage<TViewModel>
        where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            get => base.ViewModel as TViewModel;
            set => base.ViewModel = value;
        }
    }
}
