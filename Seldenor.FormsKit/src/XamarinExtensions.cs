using Xamarin.Forms;

namespace Seldenor.FormsKit
{
    /// <summary>
    /// Platform and idiom checks, written as extensions so any object (view model, view,
    /// converter) can ask them with this.IsTablet() and the like. They read what Forms.Init set on
    /// Device, so they answer only after it ran.
    /// </summary>
    public static class XamarinExtensions
    {
        #region Platform

        public static bool IsiOS(this object source) => Device.RuntimePlatform == Device.iOS;

        public static bool IsAndroid(this object source) => Device.RuntimePlatform == Device.Android;

        /// <summary>
        /// The iOS value on iOS, the Android value everywhere else.
        /// </summary>
        public static T OnPlatform<T>(this object source, T iOS, T android) => source.IsiOS() ? iOS : android;

        #endregion // Platform

        #region Idiom

        public static bool IsPhone(this object source) => Device.Idiom == TargetIdiom.Phone;

        public static bool IsTablet(this object source) => IsTablet();

        /// <summary>
        /// For static code, where there is no object to call the extension on.
        /// </summary>
        public static bool IsTablet() => Device.Idiom == TargetIdiom.Tablet;

        /// <summary>
        /// The tablet value on a tablet, the phone value everywhere else.
        /// </summary>
        public static T OnIdiom<T>(this object source, T phone, T tablet) => IsTablet() ? tablet : phone;

        #endregion // Idiom
    }
}
