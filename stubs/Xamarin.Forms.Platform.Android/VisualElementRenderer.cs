// Stand-in for Xamarin.Forms' Android renderer base (not usable here): a renderer is an Android ViewGroup bound
// to one Forms element. It keeps the native view where the Forms layout puts the element, mirrors the common
// properties, creates the renderers of the element's visual children, forwards property changes to
// OnElementPropertyChanged and gives attached platform effects their Container and Control.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Android.Content;
using Android.Views;
using Xamarin.Forms.Internals;
using AView = Android.Views.View;

namespace Xamarin.Forms.Platform.Android
{
    public interface IVisualElementRenderer : IRegisterable, IDisposable
    {
        VisualElement Element { get; }

        AView View { get; }

        SizeRequest GetDesiredSize(int widthConstraint, int heightConstraint);

        void SetElement(VisualElement element);

        void UpdateLayout();
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement NewElement { get; private set; }

        public TElement OldElement { get; private set; }
    }

    public abstract class VisualElementRenderer<TElement> : ViewGroup, IVisualElementRenderer, IEffectControlProvider
        where TElement : VisualElement
    {
        readonly List<IVisualElementRenderer> _childRenderers = new List<IVisualElementRenderer>();
        bool _listeningTaps;
        int _tapCount;
        long _lastTap;
        bool _disposed;

        protected VisualElementRenderer(Context context) : base(context)
        {
        }

        public TElement Element { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        public AView View => this;

        /// <summary>Whether the renderers of the element's visual children are created and added (true by default).</summary>
        protected bool AutoPackage { get; set; } = true;

        protected IElementController ElementController => Element;

        /// <summary>The renderers of the element's visual children, in order.</summary>
        public IReadOnlyList<IVisualElementRenderer> ChildRenderers => _childRenderers;

        public event EventHandler<ElementChangedEventArgs<TElement>> ElementChanged;

        void IVisualElementRenderer.SetElement(VisualElement element)
        {
            if (!(element is TElement typed))
                throw new ArgumentException($"Element is not of type {typeof(TElement)}", nameof(element));
            SetElement(typed);
        }

        public void SetElement(TElement element)
        {
            if (element == null)
                throw new ArgumentNullException(nameof(element));

            TElement oldElement = Element;
            if (oldElement != null)
            {
                oldElement.PropertyChanged -= HandlePropertyChanged;
                ((IVisualElementController)oldElement).BatchCommitted -= HandleBatchCommitted;
                ((IVisualElementController)oldElement).FocusChangeRequested -= HandleFocusChangeRequested;
                oldElement.ChildAdded -= HandleChildAdded;
                oldElement.ChildRemoved -= HandleChildRemoved;
                oldElement.ChildrenReordered -= HandleChildrenReordered;
                if (oldElement is View oldView && oldView.GestureRecognizers is INotifyCollectionChanged oldGestures)
                    oldGestures.CollectionChanged -= HandleGesturesChanged;
                ClearChildRenderers();
                if (Platform.GetRenderer(oldElement) == this)
                    Platform.SetRenderer(oldElement, null);
            }

            Element = element;
            Platform.SetRenderer(element, this);
            element.PropertyChanged += HandlePropertyChanged;
            ((IVisualElementController)element).BatchCommitted += HandleBatchCommitted;
            ((IVisualElementController)element).FocusChangeRequested += HandleFocusChangeRequested;

            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, element));

            // The renderers of the children come after the element's own native views.
            if (AutoPackage)
            {
                element.ChildAdded += HandleChildAdded;
                element.ChildRemoved += HandleChildRemoved;
                element.ChildrenReordered += HandleChildrenReordered;
                foreach (Element child in ElementController.LogicalChildren)
                    AddChild(child);
            }

            if (element is View view && view.GestureRecognizers is INotifyCollectionChanged gestures)
            {
                gestures.CollectionChanged += HandleGesturesChanged;
                UpdateGestures();
            }

            // Only BackgroundColor, IsVisible, IsEnabled and Opacity are mirrored onto the native
            // view here, so an element's Scale, Rotation, TranslationX/Y and anchor changes have
            // no effect in this stub, whereas the Xamarin.Forms renderer applies those transforms
            // to the native view as well.
            UpdateBackgroundColor();
            UpdateVisibility();
            UpdateIsEnabled();
            Alpha = (float)element.Opacity;

            // Effects are attached once the native views exist: Forms calls RegisterEffect for each of them.
            EffectUtilities.RegisterEffectControlProvider(this, oldElement, element);

            if (element.Width > 0 || element.Height > 0)
                UpdateLayout();
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
            ElementChanged?.Invoke(this, e);
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == VisualElement.BackgroundColorProperty.PropertyName)
                UpdateBackgroundColor();
            else if (e.PropertyName == VisualElement.IsVisibleProperty.PropertyName)
                UpdateVisibility();
            else if (e.PropertyName == VisualElement.IsEnabledProperty.PropertyName)
                UpdateIsEnabled();
            else if (e.PropertyName == VisualElement.OpacityProperty.PropertyName)
                Alpha = (float)Element.Opacity;
        }

        void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (Element == null)
                return;

            if (e.PropertyName == VisualElement.XProperty.PropertyName || e.PropertyName == VisualElement.YProperty.PropertyName
                || e.PropertyName == VisualElement.WidthProperty.PropertyName || e.PropertyName == VisualElement.HeightProperty.PropertyName)
            {
                // Inside a layout batch the native view follows once, when the batch is committed.
                if (!Element.Batched)
                    UpdateLayout();
            }

            OnElementPropertyChanged(sender, e);
        }

        void HandleBatchCommitted(object sender, EventArg<VisualElement> e) => UpdateLayout();

        void HandleFocusChangeRequested(object sender, VisualElement.FocusRequestArgs e) => OnFocusChangeRequested(e);

        /// <summary>Element.Focus()/Unfocus() asks the native view for the focus.</summary>
        protected virtual void OnFocusChangeRequested(VisualElement.FocusRequestArgs e)
        {
            if (e.Focus)
            {
                e.Result = RequestFocus();
            }
            else
            {
                ClearFocus();
                e.Result = true;
            }
        }

        protected virtual void UpdateBackgroundColor()
        {
            if (Element == null)
                return;
            Color color = Element.BackgroundColor;
            if (!color.IsDefault)
                SetBackgroundColor(color.ToAndroid());
        }

        void UpdateVisibility()
        {
            Visibility = Element.IsVisible ? ViewStates.Visible : ViewStates.Gone;
        }

        protected virtual void UpdateIsEnabled()
        {
            Enabled = Element.IsEnabled;
        }

        /// <summary>Puts the native view where the Forms layout has put the element (in the parent's pixels).</summary>
        public void UpdateLayout()
        {
            if (Element == null || _disposed)
                return;

            Rectangle bounds = Element.Bounds;
            if (bounds.Width < 0 || bounds.Height < 0)
                return;

            Context context = Context;
            int left = (int)Math.Round(context.ToPixels(bounds.X));
            int top = (int)Math.Round(context.ToPixels(bounds.Y));
            int right = left + (int)Math.Round(context.ToPixels(bounds.Width));
            int bottom = top + (int)Math.Round(context.ToPixels(bounds.Height));
            Measure(MeasureSpec.MakeMeasureSpec(right - left, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(bottom - top, MeasureSpecMode.Exactly));
            Layout(left, top, right, bottom);
        }

        /// <summary>The size the native view wants, in pixels, for the given measure specs.</summary>
        public virtual SizeRequest GetDesiredSize(int widthConstraint, int heightConstraint)
        {
            Measure(widthConstraint, heightConstraint);
            return new SizeRequest(new Size(MeasuredWidth, MeasuredHeight), new Size(0, 0));
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            SetMeasuredDimension(GetDefaultSize(0, widthMeasureSpec), GetDefaultSize(0, heightMeasureSpec));
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            foreach (IVisualElementRenderer child in _childRenderers)
                child.UpdateLayout();
        }

        /// <summary>A page appears when its view is attached to the window and disappears when it is detached.</summary>
        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            (Element as IPageController)?.SendAppearing();
        }

        protected override void OnDetachedFromWindow()
        {
            (Element as IPageController)?.SendDisappearing();
            base.OnDetachedFromWindow();
        }

        #region Children

        void HandleChildAdded(object sender, ElementEventArgs e) => AddChild(e.Element);

        void HandleChildRemoved(object sender, ElementEventArgs e)
        {
            if (!(e.Element is VisualElement view))
                return;
            IVisualElementRenderer renderer = Platform.GetRenderer(view);
            if (renderer == null || !_childRenderers.Remove(renderer))
                return;
            RemoveView(renderer.View);
            renderer.Dispose();
        }

        void HandleChildrenReordered(object sender, EventArgs e)
        {
            // Native children follow the element's order (later ones are drawn and hit first).
            var order = ElementController.LogicalChildren.OfType<VisualElement>().Select(Platform.GetRenderer).Where(r => r != null).ToList();
            foreach (IVisualElementRenderer renderer in order)
                BringChildToFront(renderer.View);
        }

        void AddChild(Element child)
        {
            if (!(child is VisualElement view))
                return;
            IVisualElementRenderer renderer = Platform.GetRenderer(view) ?? Platform.CreateRendererWithContext(view, Context);
            _childRenderers.Add(renderer);
            renderer.View.RemoveFromParent();
            AddView(renderer.View);
        }

        void ClearChildRenderers()
        {
            foreach (IVisualElementRenderer renderer in _childRenderers)
            {
                RemoveView(renderer.View);
                renderer.Dispose();
            }
            _childRenderers.Clear();
        }

        #endregion

        #region Tap gestures

        void HandleGesturesChanged(object sender, NotifyCollectionChangedEventArgs e) => UpdateGestures();

        void UpdateGestures()
        {
            // Only TapGestureRecognizer is acted on in this stub, so pan, pinch and swipe
            // recognizers on the element get no native handling, whereas Xamarin.Forms on Android
            // also drives pan, pinch and swipe gestures.
            bool taps = Element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();
            if (taps && !_listeningTaps)
            {
                Click += HandleTapClick;
                _listeningTaps = true;
            }
            else if (!taps && _listeningTaps)
            {
                Click -= HandleTapClick;
                _listeningTaps = false;
            }
        }

        /// <summary>A click on the element's view is a tap; taps in quick succession count as a double tap.</summary>
        void HandleTapClick(object sender, EventArgs e)
        {
            if (!(Element is View view) || !view.IsEnabled || view.InputTransparent)
                return;

            long now = Environment.TickCount64;
            _tapCount = now - _lastTap <= ViewConfiguration.DoubleTapTimeout ? _tapCount + 1 : 1;
            _lastTap = now;

            foreach (TapGestureRecognizer recognizer in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
            {
                if (recognizer.NumberOfTapsRequired == _tapCount)
                    recognizer.SendTapped(view);
            }
        }

        #endregion

        #region Effects

        void IEffectControlProvider.RegisterEffect(Effect effect)
        {
            if (effect is PlatformEffect platformEffect)
                OnRegisterEffect(platformEffect);
        }

        protected virtual void OnRegisterEffect(PlatformEffect effect)
        {
            effect.SetContainer(this);
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (_disposed)
                return;
            _disposed = true;

            if (disposing)
            {
                TElement element = Element;
                if (element != null)
                {
                    element.PropertyChanged -= HandlePropertyChanged;
                    ((IVisualElementController)element).BatchCommitted -= HandleBatchCommitted;
                    ((IVisualElementController)element).FocusChangeRequested -= HandleFocusChangeRequested;
                    element.ChildAdded -= HandleChildAdded;
                    element.ChildRemoved -= HandleChildRemoved;
                    element.ChildrenReordered -= HandleChildrenReordered;
                    if (element is View view && view.GestureRecognizers is INotifyCollectionChanged gestures)
                        gestures.CollectionChanged -= HandleGesturesChanged;
                    ClearChildRenderers();
                    EffectUtilities.UnregisterEffectControlProvider(this, element);
                    if (Platform.GetRenderer(element) == this)
                        Platform.SetRenderer(element, null);
                }
                this.RemoveFromParent();
            }

            base.Dispose(disposing);
        }
    }

    /// <summary>The renderer of elements no renderer is registered for: a plain view group holding the children's views.</summary>
    public class DefaultRenderer : VisualElementRenderer<View>
    {
        public DefaultRenderer(Context context) : base(context)
        {
        }
    }
}
