namespace Seldenor.FormsKit.ResourceFonts
{
    /// <summary>
    /// Glyphs of the Font Awesome 5 solid font, for labels whose FontFamily is that font
    /// (resource fontAwesome5 of the app).
    /// </summary>
    public static class FontAwesomeSolid
    {
        public const string AngleRight = "\uf105";
        public const string Plus = "\uf067";
    }
}
