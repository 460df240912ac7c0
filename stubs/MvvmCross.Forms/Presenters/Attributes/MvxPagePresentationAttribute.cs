// Stand-in for MvvmCross.Forms (not served here): the presentation attributes the pages carry.
using System;
using MvvmCross.Presenters.Attributes;

namespace MvvmCross.Forms.Presenters.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class MvxPagePresentationAttribute : MvxBasePresentationAttribute
    {
        /// <summary>
        /// Shown inside a new NavigationPage (or pushed onto the current one).
        /// </summary>
        public virtual bool WrapInNavigationPage { get; set; } = true;

        /// <summary>
        /// Replaces the current stack (MainPage, or the Detail) instead of being pushed onto it.
        /// </summary>
        public bool NoHistory { get; set; }

        public bool Animated { get; set; } = true;
    }

    /// <summary>
    /// Pushed onto the current navigation stack, or made the MainPage.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class MvxContentPagePresentationAttribute : MvxPagePresentationAttribute
    {
    }

    public enum MasterDetailPosition
    {
        Root,
        Master,
        Detail,
    }

    /// <summary>
    /// Root: the FlyoutPage becomes MainPage. Master: the page becomes its Flyout. Detail: the page is
    /// pushed onto the Detail NavigationPage, or (NoHistory, or not wrapped) becomes the Detail.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class MvxMasterDetailPagePresentationAttribute : MvxPagePresentationAttribute
    {
        public MvxMasterDetailPagePresentationAttribute(MasterDetailPosition position = MasterDetailPosition.Detail)
        {
            Position = position;
        }

        public MasterDetailPosition Position { get; set; }
    }

    /// <summary>
    /// Pushed onto the modal stack of MainPage.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class MvxModalPresentationAttribute : MvxPagePresentationAttribute
    {
    }
}
