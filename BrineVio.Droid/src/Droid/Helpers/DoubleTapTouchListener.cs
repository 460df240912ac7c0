/*
 * Turns raw touches on a view into Tap and DoubleTap events. Each MotionEvent is fed to an Android
 * GestureDetector, whose callbacks arrive in GestureListener. The outer class's events add and
 * remove handlers directly on that inner listener, so both share one set of subscribers. OnTouch
 * returns false, so the view's own touch handling still runs.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Views;
using MvvmCross;
using Object = Java.Lang.Object;

namespace BrineVio.Droid.Helpers
{
    [MvvmCross.Preserve(AllMembers = true)]
    public class DoubleTapTouchListener : Object, View.IOnTouchListener
    {
        public event EventHandler<EventArgs> Tap
        {
            add => _gestureListener.Tap += value;
            remove => _gestureListener.Tap -= value;
        }

        public event EventHandler<EventArgs> DoubleTap
        {
            add => _gestureListener.DoubleTap += value;
            remove => _gestureListener.DoubleTap -= value;
        }

        GestureDetector _gestureDetector;
        GestureListener _gestureListener;


        /// <summary>
        /// The runtime uses this constructor to wrap an existing Java object. It creates no
        /// detector or listener; only the Context constructor builds a working listener.
        /// </summary>
        public DoubleTapTouchListener(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public DoubleTapTouchListener(Context context)
        {
            _gestureListener = new GestureListener();
            _gestureDetector = new GestureDetector(context, _gestureListener);
        }

        public bool OnTouch(View v, MotionEvent e)
        {
            _gestureDetector.OnTouchEvent(e);
            return false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _gestureDetector = null;
                _gestureListener = null;
            }

            base.Dispose(disposing);
        }
    }

    public sealed class GestureListener : GestureDetector.SimpleOnGestureListener
    {
        public event EventHandler<EventArgs> Tap;
        public event EventHandler<EventArgs> DoubleTap;

        /// <summary>
        /// Reports the tap-up as handled only when Tap has handlers and DoubleTap has none. Tap
        /// itself is raised in OnSingleTapConfirmed, after the detector has ruled out a second tap.
        /// </summary>
        public override bool OnSingleTapUp(MotionEvent e)
        {
            return DoubleTap is null && Tap is not null;
        }

        public override bool OnSingleTapConfirmed(MotionEvent e)
        {
            Tap?.Invoke(this, EventArgs.Empty);
            return Tap != null;
        }

        /// <summary>
        /// Returning false when DoubleTap has no handlers leaves the gesture unhandled.
        /// </summary>
        public override bool OnDoubleTap(MotionEvent e)
        {
            DoubleTap?.Invoke(this, EventArgs.Empty);
            return DoubleTap != null;
        }
    }
}
