/*
 * View model for one side-menu entry, choosing its icon glyph and localized title by entry type
 * and its text and indicator colors by selection state. The colors are cached in static fields by
 * the first construction and shared by every later entry. Changing IsSelected raises change
 * notifications for the dependent color properties, and on iOS also for the icon and title.
 */
using MvvmCross.ViewModels;
using BrineVio.Core.Adapters;
using BrineVio.Core.Helpers;
using Seldenor.FormsKit;
using Xamarin.Forms;

namespace BrineVio.Core.ViewModels.Main
{
    public class MainMenuItemViewModel : ViewModelBase
    {
        /// <summary>
        /// Static, so the first constructed item fixes these colors for all items; that first
        /// construction needs Application.Current to hold a "colorBackground" resource.
        /// </summary>
        private static Color? _selectedColor;
        private static Color? _unselectedTextColor;

        private readonly Types _type;
        private bool _isSelected;

        #region Properties

        public Types Type => _type;

        public string Icon
        {
            get
            {
                switch (_type)
                {
                    case Types.ProjectList:
                        return "\uF022";
                    case Types.Settings:
                        return "\uF1DE";
                }

                // A type outside the two handled cases gets an empty icon; Title does the same.
                return string.Empty;
            }
        }

        public string Title
        {
            get
            {
                switch (_type)
                {
                    case Types.ProjectList:
                        return Resources[Strings.MainPageMenuProjectList];
                    case Types.Settings:
                        return Resources[Strings.MainPageMenuSettings];
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// The Value calls rely on the constructor having filled both static colors.
        /// </summary>
        public Color TextColor => IsSelected ? _selectedColor.Value : _unselectedTextColor.Value;

        public Color IndicatorColor => IsSelected ? _selectedColor.Value : Color.Transparent;

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                SetProperty(ref _isSelected, value);
                // Raised after every set, even when the value did not change, because
                // SetProperty's return value is not checked.
                RaisePropertiesChanged(nameof(TextColor), nameof(IndicatorColor));

                if (this.IsiOS())
                {
                    RaisePropertiesChanged(nameof(Icon), nameof(Title));
                }
            }
        }

        #endregion


        #region Ctors

        public MainMenuItemViewModel(ILocaleAdapter localizeAdapter, Types type) : base(localizeAdapter)
        {
            // ?? keeps any cached value, so only the first instance reads the application
            // resource.
            _selectedColor = _selectedColor ?? (Color)Application.Current.Resources["colorBackground"];
            _unselectedTextColor = _unselectedTextColor ?? (this.IsiOS() ? Color.Black : Color.Default);
            _type = type;
        }

        #endregion

        #region Enums

        public enum Types
        {
            ProjectList,
            Settings
        }

        #endregion
    }
}
