namespace BrineVio.Core.Views.Effects
{
    /// <summary>
    /// View.IMPORTANT_FOR_AUTOFILL_* contants
    /// </summary>
    public enum ImportantForAutofill
    {
        /// <summary>
        /// Auto mode, which is based on heuristics to meet the best user experience.
        /// </summary>
        Auto = 0,

        /// <summary>
        /// The view is not important for autofill.
        /// </summary>
        No = 2,

        /// <summary>
        /// The view is not important for autofill, but its children (if any) will be traversed.
        /// </summary>
        NoExcludeDescendants = 8,

        /// <summary>
        /// The view is important for autofill, but its children (if any) will not be traversed.
        /// </summary>
        Yes = 1,

        /// <summary>
        /// The view is important for autofill, and its children (if any) will be traversed.
        /// </summary>
        YesExcludeDescendants = 4,
    }
}
