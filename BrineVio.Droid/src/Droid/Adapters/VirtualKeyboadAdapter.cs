/*
 * Tracks the soft keyboard by watching global layout passes of the activity's content view. The
 * constructor resolves the content root, and the layout listener stays attached only while
 * Appearing has subscribers. On each layout pass it compares the root view's height with the
 * content's height, infers the keyboard height and raises Appearing. A lock keeps subscribing and
 * unsubscribing consistent with the attached flag.
 */
using System;
using Android.App;
using Android.Views;
using MvvmCross;
using BrineVio.Core.Adapters;
using BrineVio.Core.Models;
using BrineVio.Droid.Helpers;

namespace BrineVio.Droid.Adapters
{
    [Preserve(AllMembers = true)]
    public class VirtualKeyboadAdapter : IVirtualKeyboardAdapter
    {
        private Activity Activity => Xamarin.Essentials.Platform.CurrentActivity;

        private readonly XamarinGlobalLayoutListener _keyboardLayoutListener;
        private readonly ViewGroup _rootLayout;
        private readonly object _keyboardLock = new object();
        private int _keyboardHeight;
        private bool _keyboardListenersAttached;

        /// <summary>
        /// Must be constructed while an activity is current; it throws when that activity has no
        /// content view.
        /// </summary>
        public VirtualKeyboadAdapter()
        {
            _rootLayout = Activity.FindViewById<ViewGroup>(Android.Resource.Id.Content);
            if (_rootLayout == null)
            {
                throw new InvalidOperationException("Cannot initialize VirtualKeyboadAdapter: Android.Resource.Id.Content not found.");
            }
            _keyboardLayoutListener = new XamarinGlobalLayoutListener();
            _keyboardLayoutListener.GlobalLayout += KeyboardLayoutListener_OnGlobalLayout;
        }

        private void KeyboardLayoutListener_OnGlobalLayout(object sender, EventArgs e)
        {
            // The height the content lost to everything above and below it; up to contentTop
            // counts as no keyboard, and anything beyond is keyboard height. For example, root
            // 2400, content 1500 and top 63 give a difference of 900 and a keyboard of 837.
            var heightDifference = _rootLayout.RootView.Height - _rootLayout.Height;
            var contentTop = Activity.Window.FindViewById(Android.Resource.Id.Content).Top;

            if (heightDifference <= contentTop)
            {
                _keyboardHeight = 0;
                // Appearing is raised with true when no keyboard is detected and with false when
                // one is shown.
                _appearing?.Invoke(this, true);
            }
            else
            {
                _keyboardHeight = heightDifference - contentTop;
                _appearing?.Invoke(this, false);
            }
        }

        public float AnimationDuration
        {
            get { return 0; }
        }

        public float Height
        {
            get { return _keyboardHeight; }
        }

        private event EventHandler<bool> _appearing;
        /// <summary>
        /// Vztah se vstávajícím dialogem s parametrem false
        /// Dialog vstal
        /// s parametrem true
        /// dialog dole dole
        /// </summary>
        public event EventHandler<bool> Appearing
        {
            add
            {
                lock (_keyboardLock)
                {
                    _appearing += value;

                    // The listener is attached for the first subscriber only, so it is never
                    // registered twice.
                    if (!_keyboardListenersAttached)
                    {
                        _rootLayout.ViewTreeObserver.AddOnGlobalLayoutListener(_keyboardLayoutListener);
                        _keyboardListenersAttached = true;
                    }
                }
            }

            remove
            {
                lock (_keyboardLock)
                {
                    _appearing -= value;

                    // Once the last subscriber leaves, the listener is removed and the height
                    // reset, so Height reads 0 while nobody is listening.
                    if (_appearing == null)
                    {
                        _rootLayout.ViewTreeObserver.RemoveOnGlobalLayoutListener(_keyboardLayoutListener);
                        _keyboardListenersAttached = false;
                        _keyboardHeight = 0;
                    }
                }
            }
        }
    }
}
