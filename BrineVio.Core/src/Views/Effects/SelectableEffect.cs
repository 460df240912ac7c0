/*
 * Stores two attached values, IsClickable and Color, on any BindableObject; unlike
 * InnerPaddingEffect, no propertyChanged callback is registered, so setting them adds no effect
 * and code must read them through the getters.
 */
using Xamarin.Forms;

namespace BrineVio.Core.Views.Effects
{
    public static class SelectableEffect
    {
        /// <summary>
        /// Defaults to true, so a view on which it was never set counts as clickable.
        /// </summary>
        public static readonly BindableProperty IsClickableProperty = BindableProperty.CreateAttached(
            propertyName: "IsClickable",
            returnType: typeof(bool),
            declaringType: typeof(SelectableEffect),
            defaultValue: true);

        public static bool GetIsClickable(BindableObject view)
        {
            return (bool)view.GetValue(IsClickableProperty);
        }

        public static void SetIsClickable(BindableObject view, bool value)
        {
            view.SetValue(IsClickableProperty, value);
        }

        /// <summary>
        /// Color.Default is the default, so an unset color reads as Color.Default rather than a
        /// concrete color.
        /// </summary>
        public static readonly BindableProperty ColorProperty = BindableProperty.CreateAttached(
            propertyName: "Color",
            returnType: typeof(Color),
            declaringType: typeof(SelectableEffect),
            defaultValue: Color.Default);

        public static Color GetColor(BindableObject view)
        {
            return (Color)view.GetValue(ColorProperty);
        }

        public static void SetColor(BindableObject view, Color value)
        {
            view.SetValue(ColorProperty, value);
        }
    }
}
