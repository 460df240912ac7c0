/*
 * Lets a popup page host an MvvmCross view model. Setting ViewModel sets DataContext, which
 * replaces the Forms binding context and the MvvmCross binding context's data context, and then
 * calls OnViewModelSet. The appearing and disappearing callbacks are forwarded to the view model.
 */
using MvvmCross.Binding.BindingContext;
using MvvmCross.Forms.Views;
using MvvmCross.Forms.Views.Base;
using MvvmCross.ViewModels;
using Xamarin.Forms.Xaml;

namespace BrineVio.Core.Views
{
    public class MvxPopupPage : MvxEventSourcePopupPage, IMvxPage
    {
        private IMvxBindingContext _bindingContext;

        public MvxPopupPage()
        {
            this.AdaptForBinding();
        }

        public object DataContext
        {
            get { return BindingContext.DataContext; }
            set
            {
                // Xamarin dataContext setter sets the bindingContext.DataContext as well
                // https://github.com/xamarin/Xamarin.Forms/blob/0b66f62e52477011531074b48d432646bc5ac733/Xamarin.Forms.Core/BindableObject.cs#L209
                // let's assign whole bindingContext to have back-compatability with mvvmcross implementation
                // but we are loosing benefit of notifing data changes from data context
                base.BindingContext = value;
                BindingContext.DataContext = value;
            }
        }

        public IMvxBindingContext BindingContext
        {
            get
            {
                // Created on first access, wrapping whatever the Forms binding context holds at
                // that moment.
                if (_bindingContext == null)
                    BindingContext = new MvxBindingContext(base.BindingContext);

                return _bindingContext;
            }
            set { _bindingContext = value; }
        }

        public IMvxViewModel ViewModel
        {
            // Null when the data context is not a view model.
            get { return DataContext as IMvxViewModel; }
            set
            {
                DataContext = value;
                OnViewModelSet();
            }
        }

        /// <summary>
        /// Hook for subclasses, called after every ViewModel assignment, including an assignment of
        /// null.
        /// </summary>
        protected virtual void OnViewModelSet()
        {
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Both calls happen after base.OnAppearing, so the AppearingCalled event has already
            // been raised when the view model is told.
            ViewModel?.ViewAppearing();
            ViewModel?.ViewAppeared();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ViewModel?.ViewDisappearing();
            ViewModel?.ViewDisappeared();
        }
    }
}
