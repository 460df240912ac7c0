/*
 * Draws a round indicator that can pulse: a see-through circle sits behind a smaller solid circle,
 * with a centred glyph label on top. Setting Mode runs the static change handler. The handler
 * stops any running pulse, picks a period and glyph for Slow or Fast, and starts a repeating scale
 * animation on the back circle under a fixed name. IsPulsating and the abort both look the
 * animation up by that name, so these three must use the same name.
 */
using Seldenor.FormsKit;
using System;
using Xamarin.Forms;

namespace BrineVio.Core.Views
{
    public class PulsatorView : AbsoluteLayout
    {
        /// <summary>
        /// Defaults to Off, so a new view stays still until Mode is set. The binding is one-way, so
        /// values flow only from the source into the view.
        /// </summary>
        public static readonly BindableProperty ModeProperty = BindableProperty.Create(nameof(Mode), typeof(PulsatorMode), typeof(PulsatorView), PulsatorMode.Off, BindingMode.OneWay, propertyChanged: Handle_ModePropertyChanged);

        private static void Handle_ModePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (oldValue == newValue)
                return;

            if (bindable is PulsatorView view)
            {
                if (newValue is PulsatorMode newMode)
                {
                    // Stops the old pulse first, so a change from Slow to Fast restarts the loop
                    // with the new period. Off just ends the pulse and leaves the last glyph
                    // showing.
                    if (view.IsPulsating)
                    {
                        view._bottomCircle.AbortAnimation(AnimationName);
                    }

                    // Stays null for Off and for any other value, which skips starting a new
                    // animation below.
                    uint? duration = null;
                    switch (newMode)
                    {
                        case PulsatorMode.Slow:
                            duration = 1250;
                            view._label.Text = "\uf130";
                            break;
                        case PulsatorMode.Fast:
                            duration = 750;
                            view._label.Text = "\uf382";
                            break;
                        case PulsatorMode.Off:
                        default:

                            break;
                    }

                    if(duration.HasValue)
                    {
                        // obj runs from 0 to 1 over one period, and sin(pi*obj) rises from 0 to 1
                        // and back. Scale therefore goes 0.75, then 1.0 at the midpoint, then 0.75
                        // again, which matches the resting scale set in the constructor.
                        Animation animation = new Animation(obj =>
                        {
                            var val = Math.Sin(Math.PI * obj);

                            view._bottomCircle.Scale = 0.75 + 0.25 * val;
                        });

                        // Ticks every 16 ms. The repeat callback keeps looping while Mode is not
                        // Off, so the pulse runs until the mode changes.
                        view._bottomCircle.Animate(AnimationName, animation, 16, duration.Value, Easing.Linear, null, () => view.Mode != PulsatorMode.Off);
                    }
                }
            }
        }

        public enum PulsatorMode
        {
            Off,
            Slow,
            Fast
        }

        private const string AnimationName = "pulsating";

        private readonly Frame _bottomCircle;
        private readonly Frame _topCircle;
        private readonly Label _label;

        public PulsatorView() : base()
        {
            // Fixes the size at 120×120. The corner radii below come from this width: 60 for the
            // full circle and 45 for the 75% circle, which makes both frames round.
            HeightRequest = 120;
            WidthRequest = 120;

            _bottomCircle = new Frame
            {
                BackgroundColor = Color.White.MultiplyAlpha(0.5),
                BorderColor = Color.White,
                HasShadow = false,
                CornerRadius = (float)WidthRequest / 2f,
                Scale = 0.75
            };

            _topCircle = new Frame
            {
                BackgroundColor = Color.White,
                BorderColor = Color.White,
                HasShadow = false,
                CornerRadius = (float)WidthRequest * 0.75f / 2f
            };

            // Reads the colour and font from application resources at this point.
            // Application.Current and both resource keys must therefore exist before the view is
            // built.
            _label = new Label
            {
                TextColor = (Color)Xamarin.Forms.Application.Current.Resources["colorBackground"],
                FontSize = 28,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                FontFamily = (OnPlatform<string>)Xamarin.Forms.Application.Current.Resources["fontAwesome5"]
            };

            // The back circle fills the whole view, but its 0.75 scale makes it the same size as
            // the top circle at rest. It only spreads past the top circle while pulsing.
            AbsoluteLayout.SetLayoutFlags(_bottomCircle, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(_bottomCircle, new Rectangle(0, 0, 1, 1));

            AbsoluteLayout.SetLayoutFlags(_topCircle, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(_topCircle, new Rectangle(0.5, 0.5, 0.75, 0.75));

            AbsoluteLayout.SetLayoutFlags(_label, AbsoluteLayoutFlags.PositionProportional);
            // A width and height of -1 let the label size itself, while its position stays
            // proportionally centred.
            AbsoluteLayout.SetLayoutBounds(_label, new Rectangle(0.5, 0.5, -1, -1));

            // The order of adding sets the drawing order: the label is drawn over the solid
            // circle, which is drawn over the pulsing one.
            Children.Add(_bottomCircle);
            Children.Add(_topCircle);
            Children.Add(_label);
        }

        public bool IsPulsating => _bottomCircle.AnimationIsRunning(AnimationName);

        public PulsatorMode Mode
        {
            get => (PulsatorMode)GetValue(ModeProperty);
            set => SetValue(ModeProperty, value);
        }
    }
}
