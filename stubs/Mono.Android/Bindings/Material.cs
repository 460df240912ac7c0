// Stand-in for the Material components binding (Xamarin.Google.Android.Material; Android is not available here):
// the bottom navigation bar, with a tab button per menu item. Only the members the code uses.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Google.Android.Material.BottomNavigation
{
    /// <summary>
    /// Draws each menu item as an equal-width text button with no icons. On a menu change it checks
    /// the first item if the selected id is gone; otherwise it rebuilds the bar, taking each tab's
    /// text colour from ItemTextColor for the checked state.
    /// </summary>
    [Register("com/google/android/material/bottomnavigation/BottomNavigationView", DoNotGenerateAcw = true)]
    public class BottomNavigationView : FrameLayout
    {
        readonly Menu _menu = new Menu();
        readonly LinearLayout _bar;
        int _selected = -1;

        public BottomNavigationView(Context context) : base(context)
        {
            _bar = new LinearLayout(context) { Orientation = global::Android.Widget.Orientation.Horizontal };
            AddView(_bar, new FrameLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent));
            _menu.Changed += (s, e) => Rebuild();
        }

        protected BottomNavigationView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public IMenu Menu => _menu;
        public ColorStateList ItemTextColor { get; set; }
        /// <summary>
        /// Stored but never used here, because the tabs have no icons.
        /// </summary>
        public ColorStateList ItemIconTintList { get; set; }

        /// <summary>Selecting an id asks the listener; the item becomes the checked one unless the listener says no.</summary>
        public int SelectedItemId
        {
            get => _selected;
            set
            {
                var item = _menu.FindItem(value);
                if (item != null)
                    Select(item);
            }
        }

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        void Select(IMenuItem item)
        {
            var args = new ItemSelectedEventArgs(true, item);
            ItemSelected?.Invoke(this, args);
            if (ItemSelected == null || args.Handled)
                Check(item.ItemId);
        }

        void Check(int id)
        {
            _selected = id;
            for (var i = 0; i < _menu.Size(); i++)
            {
                var item = _menu.GetItem(i);
                if (item.IsChecked != (item.ItemId == id))
                    item.SetChecked(item.ItemId == id);
            }
        }

        void Rebuild()
        {
            if (_menu.Size() > 0 && _menu.FindItem(_selected) == null)
            {
                Check(_menu.GetItem(0).ItemId);
                return;
            }
            _bar.RemoveAllViews();
            for (var i = 0; i < _menu.Size(); i++)
            {
                var item = _menu.GetItem(i);
                var tab = new Button(Context) { Text = item.TitleFormatted?.ToString(), Selected = item.IsChecked, Enabled = item.IsEnabled };
                var states = item.IsChecked ? new[] { global::Android.Resource.Attribute.StateChecked } : new int[0];
                if (ItemTextColor != null)
                    tab.SetTextColor(new global::Android.Graphics.Color(ItemTextColor.GetColorForState(states, ItemTextColor.DefaultColor)));
                tab.Click += (s, e) => Select(item);
                _bar.AddView(tab, new LinearLayout.LayoutParams(0, LayoutParams.WrapContent, 1f));
            }
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(bool handled, IMenuItem item)
            {
                Handled = handled;
                Item = item;
            }

            public bool Handled { get; set; }
            public IMenuItem Item { get; }
        }
    }
}
