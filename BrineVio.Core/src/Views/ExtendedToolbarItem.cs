using Xamarin.Forms;

namespace BrineVio.Core.Views
{
    /// <summary>
    /// Extended toolbar item.
    /// </summary>
    public class ExtendedToolbarItem : ToolbarItem
    {
        /// <summary>
        /// 'IsVisible' bindable property.
        /// </summary>
        public static readonly BindableProperty IsVisibleProperty
            = BindableProperty.Create("IsVisible", typeof(bool), typeof(ExtendedToolbarItem), true,
            propertyChanged: OnIsVisibleChanged);

        /// <summary>
        /// Gets or sets toolbar item visible flag.
        /// </summary>
        /// <remarks>
        /// Ignored 'out the box'.
        /// </remarks>
        public bool IsVisible
        {
            get
            {
                return (bool)GetValue(IsVisibleProperty);
            }

            set
            {
                SetValue(IsVisibleProperty, value);
            }
        }

        /// <summary>
        /// Gets parent <see cref="ContentPage"/>.
        /// </summary>
        public ContentPage ParentPage
        {
            get
            {
                // Null when the parent is not a ContentPage, and visibility changes are then
                // ignored.
                return Parent as ContentPage;
            }
        }

        /// <summary>
        /// ToolbarItem itself has no visibility. Hiding means removing the item from its page's
        /// ToolbarItems, and showing means adding it back.
        /// </summary>
        private static void OnIsVisibleChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            ExtendedToolbarItem item = bindable as ExtendedToolbarItem;
            bool newVisible = (bool)newvalue;

            // the binding might apply before the view did push on the navigation stack, so we
            // can't do nothing with it, forget about it, it's likely to be talked in another thread anyway.
            if (item.ParentPage == null)
            {
                return;
            }

            var items = item.ParentPage.ToolbarItems;

            // The collection change updates the native toolbar, so it is dispatched to the main
            // thread. It uses the collection captured before dispatch.
            Device.BeginInvokeOnMainThread(() =>
            {
                // The Contains checks make repeated values harmless: the item is never added
                // twice, and removing an absent item does nothing.
                if (newVisible && !items.Contains(item))
                {
                    items.Add(item);
                }
                else if (!newVisible && items.Contains(item))
                {
                    items.Remove(item);
                }
            });
        }
    }
}
