// Stand-in for MvvmCross.Forms (not served here): what MvxContentPage and MvxMasterDetailPage share. The view
// model is the Forms BindingContext and gets the page's lifecycle calls.
using MvvmCross.Binding.BindingContext;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace MvvmCross.Forms.Views
{
    internal sealed class MvxPageViewModel
    {
        private readonly Page _page;
        private IMvxBindingContext _bindingContext;

        public MvxPageViewModel(Page page)
        {
            _page = page;
        }

        public IMvxBindingContext BindingContext
        {
            get => _bindingContext ??= new MvxBindingContext(_page.BindingContext);
            set => _bindingContext = value;
        }

        public object DataContext
        {
            get => BindingContext.DataContext;
            set
            {
                _page.BindingContext = value;
                BindingContext.DataContext = value;
            }
        }

        public IMvxViewModel ViewModel => DataContext as IMvxViewModel;

        public void BindingContextChanged() => BindingContext.DataContext = _page.BindingContext;

        public void Appearing()
        {
            ViewModel?.ViewAppearing();
            ViewModel?.ViewAppeared();
        }

        public void Disappearing()
        {
            ViewModel?.ViewDisappearing();
            ViewModel?.ViewDisappeared();
        }

        /// <summary>
        /// A page taken out of its navigation (popped, removed, replaced) is finished.
        /// </summary>
        public void ParentSet()
        {
            if (_page.Parent == null)
            {
                ViewModel?.ViewDestroy(true);
            }
        }
    }
}
