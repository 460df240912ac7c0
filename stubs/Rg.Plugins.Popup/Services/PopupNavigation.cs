// Stand-in for Rg.Plugins.Popup (not served here): the stack of popups shown above the application's main
// page. A pushed popup is parented to the application and appears; a popped one disappears. Once a platform
// is initialized (Popup.Init), it shows each pushed popup and takes each popped one away.
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public sealed class PopupNavigation
    {
        public static PopupNavigation Instance { get; } = new PopupNavigation();

        readonly List<PopupPage> _stack = new List<PopupPage>();

        PopupNavigation()
        {
        }

        /// <summary>The platform that shows the popups (set by Popup.Init), or null.</summary>
        internal IPopupPlatform PopupPlatform { get; set; }

        /// <summary>The popups shown, the topmost last.</summary>
        public IReadOnlyList<PopupPage> PopupStack
        {
            get { lock (_stack) return _stack.ToArray(); }
        }

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            lock (_stack)
                _stack.Add(page);
            page.Parent = Application.Current;
            page.SendAppearing();
            PopupPlatform?.Add(page);
            return Task.CompletedTask;
        }

        /// <summary>Removes the topmost popup; with none shown it fails like the real stack.</summary>
        public Task PopAsync(bool animate = true)
        {
            PopupPage page;
            lock (_stack)
            {
                if (_stack.Count == 0)
                    throw new System.IndexOutOfRangeException("No Page in PopupStack");
                page = _stack[_stack.Count - 1];
                _stack.RemoveAt(_stack.Count - 1);
            }
            page.SendDisappearing();
            PopupPlatform?.Remove(page);
            page.Parent = null;
            return Task.CompletedTask;
        }
    }
}
