using System.Windows.Input;
using Xamarin.Forms;

namespace BrineVio.Core.Views
{
    /// <summary>
    /// Custom label with handlers support.
    /// </summary>
    public class ExtendedLabel : Label
    {
        #region Properties

        /// <summary>
        /// The TapCommand bindable property.
        /// </summary>
        public static readonly BindableProperty TapCommandProperty = BindableProperty.Create("TapCommand",
            typeof(ICommand),
            typeof(ExtendedLabel), default(ICommand));

        /// <summary>
        /// The TapCommand parameters bindable property.
        /// </summary>
        public static readonly BindableProperty TapCommandParameterProperty = BindableProperty.Create("TapCommandParameter",
            typeof(object),
            typeof(ExtendedLabel), default(object));

        /// <summary>
        /// The DoubleTapCommand bindable property.
        /// </summary>
        public static readonly BindableProperty DoubleTapCommandProperty = BindableProperty.Create(nameof(DoubleTapCommand),
            typeof(ICommand),
            typeof(ExtendedLabel), default(ICommand));

        /// <summary>
        /// The DoubleTapCommand parameters bindable property.
        /// </summary>
        public static readonly BindableProperty DoubleTapCommandParameterProperty = BindableProperty.Create(nameof(DoubleTapCommandParameter),
            typeof(object),
            typeof(ExtendedLabel), default(object));

        /// <summary>
        /// The FixAndroidShift boolean bindable property.
        /// </summary>
        public static readonly BindableProperty FixAndroidShiftProperty = BindableProperty.Create(nameof(FixAndroidShift),
            typeof(bool),
            typeof(ExtendedLabel),
            false);

        /// <summary>
        /// Gets or sets the TapCommand property.
        /// </summary>
        public ICommand TapCommand
        {
            // Registered under the literal "TapCommand" rather than nameof. If this property is
            // renamed, change that string too, or PropertyChanged will report the old name.
            get { return (ICommand)GetValue(TapCommandProperty); }
            set { SetValue(TapCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the TapCommand parameter.
        /// </summary>
        public object TapCommandParameter
        {
            // Registered under the literal "TapCommandParameter"; keep it equal to this property's
            // name. Null until set.
            get { return GetValue(TapCommandParameterProperty); }
            set { SetValue(TapCommandParameterProperty, value); }
        }

        /// <summary>
        /// Gets or sets the DoubleTapCommand property.
        /// </summary>
        public ICommand DoubleTapCommand
        {
            // Null until bound. Code that runs it has to check for null first.
            get { return (ICommand)GetValue(DoubleTapCommandProperty); }
            set { SetValue(DoubleTapCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the DoubleTapCommand parameter.
        /// </summary>
        public object DoubleTapCommandParameter
        {
            // Null until set, so a bound double-tap command receives null unless a parameter is
            // given.
            get { return GetValue(DoubleTapCommandParameterProperty); }
            set { SetValue(DoubleTapCommandParameterProperty, value); }
        }

        /// <summary>
        /// Gets or sets bool value that indicates whether we need to fix Android text reflow.
        /// </summary>
        /// <remarks>
        /// This is necessary to fix UI shift on long phones.
        /// </remarks>
        public bool FixAndroidShift
        {
            // Reads false until set. The label only stores the flag, and a platform renderer has
            // to read it for any effect.
            get { return (bool)GetValue(FixAndroidShiftProperty); }
            set { SetValue(FixAndroidShiftProperty, value); }
        }

        #endregion Properties
    }
}
