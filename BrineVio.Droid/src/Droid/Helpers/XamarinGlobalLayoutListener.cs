/*
 * Relays Android global-layout callbacks from a ViewTreeObserver to the GlobalLayout event, which
 * fires after each layout pass of the observed view tree.
 */
using System;
using Android.Views;
using MvvmCross;
using Object = Java.Lang.Object;

namespace BrineVio.Droid.Helpers
{
    [Preserve(AllMembers = true)]
    public class XamarinGlobalLayoutListener : Object, ViewTreeObserver.IOnGlobalLayoutListener
    {
        public XamarinGlobalLayoutListener(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public XamarinGlobalLayoutListener() { }

        public event EventHandler<EventArgs> GlobalLayout;

        public void OnGlobalLayout()
        {
            GlobalLayout?.Invoke(this, EventArgs.Empty);
        }
    }
}
