/*
 * Re-raises the popup page's appearing, disappearing, binding-context and parent callbacks as
 * events, each one after the base handler has run, so that MvvmCross code working through
 * IMvxEventSourcePage can follow the popup's lifecycle.
 */
using System;
using MvvmCross.Base;
using MvvmCross.Forms.Views.Base;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace BrineVio.Core.Views
{
    /// <summary>
    /// This is implementation of IMvxEventSourcePage
    /// </summary>    
    public class MvxEventSourcePopupPage : PopupPage, IMvxEventSourcePage
    {
        public event EventHandler AppearingCalled;
        public event EventHandler DisappearingCalled;
        public event EventHandler BindingContextChangedCalled;
        public event EventHandler ParentSetCalled;

        protected override void OnAppearing()
        {
            base.OnAppearing();
            AppearingCalled.Raise(this);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            DisappearingCalled.Raise(this);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            BindingContextChangedCalled.Raise(this);
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            ParentSetCalled.Raise(this);
        }
    }
}
