namespace Seldenor.Fonts
{
    /// <summary>
    /// Font family names of the fonts the apps use, per platform.
    /// </summary>
    public static class Fonts
    {
        /// <summary>
        /// Values for Xamarin.Forms FontFamily: on iOS the PostScript name, on Android the asset
        /// file with the family name after '#'.
        /// </summary>
        public static class XamarinForms
        {
            public const string FA5_iOS = "FontAwesome5Free-Solid";
            public const string FA5_Android = "Fonts/fontawesome-free-solid-5.7.2.ttf#Font Awesome 5 Free Solid";

            public const string Monospace_iOS = "Menlo";
            public const string Monospace_Android = "monospace";
        }
    }
}
