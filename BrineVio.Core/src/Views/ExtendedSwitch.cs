using Xamarin.Forms;

namespace BrineVio.Core.Views
{
    /// <summary>
    /// Extended switch.
    /// </summary>
    public class ExtendedSwitch : Switch
    {
        /// <summary>
        /// Switch color.
        /// </summary>
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(ExtendedSwitch), Color.Default);

        /// <summary>
        /// Gets switch color.
        /// </summary>
        public Color Color
        {
            // Color.Default until set. The switch only stores the value, and a renderer must read
            // it for any effect.
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }
    }
}
