/*
 * Routing effect through which platform code reports dropped files and busy state to shared code,
 * by calling RaiseDrop and RaiseWorking on the attached instance.
 */
using System;
using System.ComponentModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BrineVio.Core.Views.Effects
{
    public class MultitaskingDropEffect : RoutingEffect
    {
        public event EventHandler<FileResult> Drop;
        public event EventHandler<bool> Working;

        public MultitaskingDropEffect() : base("BrineVio.MultitaskingDropEffect")
        {
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void RaiseDrop(FileResult file)
        {
            // With no subscriber the null-conditional call does nothing, so the dropped file is
            // ignored.
            Drop?.Invoke(this, file);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void RaiseWorking(bool working)
        {
            Working?.Invoke(this, working);
        }
    }
}
