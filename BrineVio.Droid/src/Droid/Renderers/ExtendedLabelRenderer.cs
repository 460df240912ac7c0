/*
 * Android renderer for the extended label that adds tap and double-tap commands and keeps text
 * gravity in step with the text. On first attach it creates one DoubleTapTouchListener and sets it
 * as the control's touch listener. The renderer subscribes to the listener's Tap and DoubleTap
 * events only while the matching command is non-null. Each handler runs its command only if the
 * element is enabled and CanExecute allows it. Dispose detaches the listener and both handlers.
 */
using System;
using System.ComponentModel;
using Android.Views;
using MvvmCross;
using BrineVio.Core.Views;
using BrineVio.Droid.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using FormLabel = Xamarin.Forms.Label;

[assembly: Xamarin.Forms.ExportRenderer(typeof(BrineVio.Core.Views.ExtendedLabel), typeof(BrineVio.Droid.Renderers.ExtendedLabelRenderer))]

namespace BrineVio.Droid.Renderers
{
    [Preserve(AllMembers = true)]
    public class ExtendedLabelRenderer : LabelRenderer
    {
        private Helpers.DoubleTapTouchListener _tapListener;
        /// <summary>
        /// These flags record whether Handle_Tap and Handle_DoubleTap are subscribed, so repeated
        /// command changes never add a second subscription or remove one that is absent.
        /// </summary>
        private bool _listeningTaps;
        private bool _listeningDoubleTaps;

        private ExtendedLabel ExtendedElement => (ExtendedLabel)Element;

        public ExtendedLabelRenderer(Android.Content.Context context)
            : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<FormLabel> e)
        {
            base.OnElementChanged(e);

            // Runs only on the first attach; a later element swap keeps the existing listener and
            // subscriptions. Both subscriptions are set from the current commands before the
            // listener is installed on the control.
            if (e.OldElement == null && e.NewElement != null)
            {
                Control.Clickable = true;
                _tapListener = new Helpers.DoubleTapTouchListener(Context);
                UpdateTapListener();
                UpdateDoubleTapListener();
                Control.SetOnTouchListener(_tapListener);
            }
        }

        private void UpdateTapListener()
        {
            // Example: changing TapCommand from null to a command subscribes once, and setting it
            // back to null unsubscribes. Swapping one non-null command for another leaves the
            // subscription as it is, because the handler reads the command when the tap arrives.
            if (ExtendedElement.TapCommand != null)
            {
                if (!_listeningTaps)
                {
                    _tapListener.Tap += Handle_Tap;
                    _listeningTaps = true;
                }
            }
            else if (_listeningTaps)
            {
                _tapListener.Tap -= Handle_Tap;
                _listeningTaps = false;
            }
        }

        private void UpdateDoubleTapListener()
        {
            if (ExtendedElement.DoubleTapCommand != null)
            {
                if (!_listeningDoubleTaps)
                {
                    _tapListener.DoubleTap += Handle_DoubleTap;
                    _listeningDoubleTaps = true;
                }
            }
            else if (_listeningDoubleTaps)
            {
                _tapListener.DoubleTap -= Handle_DoubleTap;
                _listeningDoubleTaps = false;
            }
        }

        private void Handle_Tap(object sender, EventArgs e)
        {
            ExtendedLabel extendedElement = ExtendedElement;
            // The command and its parameter are read from the element at tap time, so the latest
            // values are used. A disabled element, a null command or a false CanExecute ignores
            // the tap.
            if (extendedElement != null && extendedElement.IsEnabled && extendedElement.TapCommand != null && extendedElement.TapCommand.CanExecute(extendedElement.TapCommandParameter))
            {
                extendedElement.TapCommand.Execute(extendedElement.TapCommandParameter);
            }
        }

        private void Handle_DoubleTap(object sender, EventArgs e)
        {
            ExtendedLabel extendedElement = ExtendedElement;
            if (extendedElement != null && extendedElement.IsEnabled && extendedElement.DoubleTapCommand != null && extendedElement.DoubleTapCommand.CanExecute(extendedElement.DoubleTapCommandParameter))
            {
                extendedElement.DoubleTapCommand.Execute(extendedElement.DoubleTapCommandParameter);
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) 
        {
            // Each branch lets the base renderer apply the change first and then updates the extra
            // state; a Text change also reapplies gravity.
            if (e.PropertyName == FormLabel.TextProperty.PropertyName)
            {
                base.OnElementPropertyChanged(sender, e);
                UpdateGravity();
            }
            else if (e.PropertyName == ExtendedLabel.TapCommandProperty.PropertyName)
            {
                base.OnElementPropertyChanged(sender, e);
                UpdateTapListener();
            }
            else if (e.PropertyName == ExtendedLabel.DoubleTapCommandProperty.PropertyName)
            {
                base.OnElementPropertyChanged(sender, e);
                UpdateDoubleTapListener();
            }
            else
            {
                base.OnElementPropertyChanged(sender, e);
            }
        }

        private void UpdateGravity()
        {
            Control.Gravity =
                Element.HorizontalTextAlignment.ToHorizontalGravityFlags() |
                Element.VerticalTextAlignment.ToVerticalGravityFlags();

            // Asks for a new layout after the gravity change so the new alignment is laid out.
            this.RequestLayout();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_tapListener != null)
                {
                    // The touch listener is taken off the control before the handlers are
                    // unsubscribed and the reference is dropped.
                    Control.SetOnTouchListener(null);
                    _tapListener.Tap -= Handle_Tap;
                    _tapListener.DoubleTap -= Handle_DoubleTap;
                    _tapListener = null;
                }
            }

            base.Dispose(disposing);
        }

        public override void ChildDrawableStateChanged(Android.Views.View child)
        {
            base.ChildDrawableStateChanged(child);
            // When the checked flag is true, the text is assigned to itself after every child
            // drawable-state change, which makes the TextView apply its text again.
            if (ExtendedElement.FixAndroidShift)
            {
                // that fixes bug introduced in https://forums.xamarin.com/discussion/93570/12897-shift-label-text-in-xamarin-forms
                Control.Text = Control.Text;
            }
        }
    }
}
