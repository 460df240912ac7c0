// Stand-in for MvvmCross.Forms (not served here): the UI thread is the one Xamarin.Forms' Device
// dispatches to (given by the platform's Forms.Init).
using System;
using MvvmCross.Base;
using Xamarin.Forms;

namespace MvvmCross.Forms.Core
{
    public class MvxFormsMainThreadDispatcher : MvxMainThreadAsyncDispatcher
    {
        public override bool IsOnMainThread => !Device.IsInvokeRequired;

        protected override void BeginInvokeOnMainThread(Action action)
        {
            Device.BeginInvokeOnMainThread(action);
        }
    }
}
