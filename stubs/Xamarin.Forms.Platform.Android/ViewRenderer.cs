// Stand-in for Xamarin.Forms' Android ViewRenderer (not usable here): a renderer that shows its element
// through one native control (SetNativeControl/Control), laid out over the renderer's whole area; platform
// effects get that control as their Control.
using System;
using System.ComponentModel;
using Android.Content;
using Android.Views;
using AView = Android.Views.View;

namespace Xamarin.Forms.Platform.Android
{
    public abstract class ViewRenderer : ViewRenderer<View, AView>
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView>
        where TView : View
        where TNativeView : AView
    {
        ViewGroup _container;

        protected ViewRenderer(Context context) : base(context)
        {
        }

        public TNativeView Control { get; private set; }

        /// <summary>Shows the element through this native view; a control set before is removed.</summary>
        protected void SetNativeControl(TNativeView control)
        {
            SetNativeControl(control, null);
        }

        /// <summary>As above, with the control held in a container view (the container is what gets laid out).</summary>
        internal void SetNativeControl(TNativeView control, ViewGroup container)
        {
            AView oldView = (AView)_container ?? Control;
            if (oldView != null)
                RemoveView(oldView);

            Control = control;
            _container = container;

            AView view = (AView)container ?? control;
            if (view != null)
            {
                view.RemoveFromParent();
                // The control goes below the views of the element's children.
                AddView(view, 0);
                if (Element != null)
                {
                    UpdateIsEnabled();
                    if (Width > 0 || Height > 0)
                        LayoutControl(Width, Height);
                }
            }
        }

        protected override void UpdateIsEnabled()
        {
            base.UpdateIsEnabled();
            if (Control != null && Element != null)
                Control.Enabled = Element.IsEnabled;
        }

        public override SizeRequest GetDesiredSize(int widthConstraint, int heightConstraint)
        {
            AView view = (AView)_container ?? Control;
            if (view == null)
                return base.GetDesiredSize(widthConstraint, heightConstraint);

            view.Measure(widthConstraint, heightConstraint);
            return new SizeRequest(new Size(view.MeasuredWidth, view.MeasuredHeight), new Size(0, 0));
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            LayoutControl(r - l, b - t);
            base.OnLayout(changed, l, t, r, b);
        }

        void LayoutControl(int width, int height)
        {
            AView view = (AView)_container ?? Control;
            if (view == null)
                return;
            view.Measure(MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Exactly));
            view.Layout(0, 0, width, height);
        }

        protected override void OnRegisterEffect(PlatformEffect effect)
        {
            base.OnRegisterEffect(effect);
            effect.SetControl(Control);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Control != null)
            {
                AView view = (AView)_container ?? Control;
                RemoveView(view);
            }

            base.Dispose(disposing);
        }
    }
}
