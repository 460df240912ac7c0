// Stand-in for Rg.Plugins.Popup (not served here): what a platform does with the popup stack.
using Rg.Plugins.Popup.Pages;

namespace Rg.Plugins.Popup.Contracts
{
    interface IPopupPlatform
    {
        /// <summary>Shows the pushed popup above everything shown.</summary>
        void Add(PopupPage page);

        /// <summary>Takes the popped popup away.</summary>
        void Remove(PopupPage page);
    }
}
