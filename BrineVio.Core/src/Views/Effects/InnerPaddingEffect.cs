using System.Linq;
using Xamarin.Forms;

namespace BrineVio.Core.Views.Effects
{
    public static class InnerPaddingEffect
    {
        public static readonly BindableProperty InnerPaddingProperty = BindableProperty.CreateAttached(
            propertyName: "InnerPadding",
            returnType: typeof(Thickness),
            declaringType: typeof(InnerPaddingEffect),
            defaultValue: new Thickness(0d),
            propertyChanged: OnInnerPaddingChanged
        );

        public static Thickness GetInnerPadding(BindableObject view)
        {
            return (Thickness)view.GetValue(InnerPaddingProperty);
        }

        public static void SetInnerPadding(BindableObject view, Thickness value)
        {
            view.SetValue(InnerPaddingProperty, value);
        }

        /// <summary>
        /// Only buttons get the effect; other bindables keep the value with no visible result.
        /// </summary>
        static void OnInnerPaddingChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is Button button))
            {
                return;
            }

            var value = (Thickness)newValue;

            // Removes only the first ButtonInnerPaddingEffect found; if none is present,
            // nothing changes. A padding set before is so replaced, not kept beside the new one.
            var effect = button.Effects.FirstOrDefault(e => e is ButtonInnerPaddingEffect);
            if (effect != null)
            {
                button.Effects.Remove(effect);
            }

            // A side counts only when above zero, so all-zero or negative sides only remove.
            if (value.Left > 0d || value.Top > 0d || value.Right > 0d || value.Bottom > 0d)
            {
                button.Effects.Add(new ButtonInnerPaddingEffect { InnerPadding = value });
            }
        }
    }
}
