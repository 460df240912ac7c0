// Stand-in for MvvmCross.Forms (not served here): a Forms ContentPage with a view model (see MvxPageViewModel).
using MvvmCross.Binding.BindingContext;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace MvvmCross.Forms.Views
{
    public class MvxContentPage : ContentPage, IMvxPage
    {
        private MvxPageViewModel _mvx;

        private MvxPageViewModel Mvx => _mvx ??= new MvxPageViewModel(this);

        public object DataContext
        {
            get => Mvx.DataContext;
            set => Mvx.DataContext = value;
        }

        IMvxBindingContext IMvxBindingContextOwner.BindingContext
        {
            get => Mvx.BindingContext;
            set => Mvx.BindingContext = value;
        }

        /// <summary>
        /// Setting it makes it the BindingContext, then calls OnViewModelSet and ViewCreated.
        /// </summary>
        public IMvxViewModel ViewModel
        {
            get => Mvx.ViewModel;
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
            Mvx.BindingContextChanged();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Mvx.Appearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Mvx.Disappearing();
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            Mvx.ParentSet();
        }
    }

    public class MvxContentPage<TViewModel> : MvxContentPage, IMvxPage<TViewModel>
        where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            // A view model of another type gives null here, unlike MvvmCross, which casts it and
            // so throws.
            get => base.ViewModel as TViewModel;
            set => base.ViewModel = value;
        }
    }
}
