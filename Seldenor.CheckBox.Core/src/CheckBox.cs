using Xamarin.Forms;

namespace Seldenor.CheckBox.Core
{
    /// <summary>
    /// A check box drawn by the platform renderer: a box filled with FillColor and a check mark in
    /// TintColor while IsToggled. The renderer flips IsToggled on a tap while the box is enabled;
    /// the two-way default writes that back to the bound property.
    /// </summary>
    public class CheckBox : View
    {
        public static readonly BindableProperty IsToggledProperty = BindableProperty.Create(nameof(IsToggled),
            typeof(bool),
            typeof(CheckBox),
            false,
            BindingMode.TwoWay);

        public static readonly BindableProperty FillColorProperty = BindableProperty.Create(nameof(FillColor),
            typeof(Color),
            typeof(CheckBox),
            Color.Default);

        public static readonly BindableProperty TintColorProperty = BindableProperty.Create(nameof(TintColor),
            typeof(Color),
            typeof(CheckBox),
            Color.Default);

        public bool IsToggled
        {
            get { return (bool)GetValue(IsToggledProperty); }
            set { SetValue(IsToggledProperty, value); }
        }

        public Color FillColor
        {
            get { return (Color)GetValue(FillColorProperty); }
            set { SetValue(FillColorProperty, value); }
        }

        public Color TintColor
        {
            get { return (Color)GetValue(TintColorProperty); }
            set { SetValue(TintColorProperty, value); }
        }
    }
}
