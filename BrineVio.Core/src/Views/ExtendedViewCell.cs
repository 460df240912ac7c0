using Xamarin.Forms;

namespace BrineVio.Core.Views
{
    /// <summary>
    /// Extended view cell.
    /// </summary>
    public class ExtendedViewCell : ViewCell
    {
        /// <summary>
        /// The IsClickable boolean property.
        /// </summary>
        public static readonly BindableProperty IsClickableProperty = BindableProperty.Create(nameof(IsClickable),
            typeof(bool),
            typeof(ExtendedViewCell), true);

        /// <summary>
        /// Gets or sets value indicating whether cell can be clicked.
        /// </summary>
        public bool IsClickable
        {
            // Defaults to true, so cells are clickable unless set to false. The cell only stores
            // the value for other code to read.
            get { return (bool)GetValue(IsClickableProperty); }
            set { SetValue(IsClickableProperty, value); }
        }
    }
}
