/*
 * Android renderer that shows the tabs view as a Material bottom navigation bar. When the first
 * element arrives it creates the bar, applies the background and tab colours and the selected
 * item. It then rebuilds the menu from the element's children without awaiting the result. Each
 * menu item's id is its child index, so the element's SelectedItem and the bar's selected id hold
 * the same number in both directions.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Views;
using Google.Android.Material.BottomNavigation;
using MvvmCross;
using BrineVio.Core.Helpers;
using BrineVio.Core.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(BrineVio.Core.Views.TabsView), typeof(BrineVio.Droid.Renderers.TabsViewRenderer))]

namespace BrineVio.Droid.Renderers
{
    [Preserve(AllMembers = true)]
    public class TabsViewRenderer : ViewRenderer<TabsView, BottomNavigationView>
    {
        public TabsViewRenderer(Context context) : base(context)
        {
        }

        private void SetUpTabBar()
        {
            var view = new BottomNavigationView(Context);
            view.ItemSelected += Handle_Tabbar_NavigationItemSelected;
            SetNativeControl(view);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Control.ItemSelected -= Handle_Tabbar_NavigationItemSelected;
            }
            base.Dispose(disposing);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TabsView> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null)
            {
                // The bar is built only once; later element changes keep the existing control and
                // its settings.
                if (Control == null)
                {
                    SetUpTabBar();
                    UpdateBackgroundColor();
                    UpdateTextColor();
                    UpdateSelectedItem();
                    UpdateChildrenAsync().DiscardTask();
                }
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the base handling runs here; the tab colours, the selection and the children
            // are read once, when the bar is created.
            base.OnElementPropertyChanged(sender, e);
        }

        private async Task UpdateChildrenAsync()
        {
            if (Control == null || Element.Children == null)
            {
                return;
            }

            // The menu is cleared and refilled, so repeated calls do not duplicate items. Example:
            // with three children, the items get ids 0, 1 and 2 in the same order. Icons load one
            // after another. An item gets no icon if no handler is registered for its source or if
            // loading yields no bitmap.
            Control.Menu.Clear();
            for (int i = 0; i < Element.Children.Count; i++)
            {
                var item = Element.Children[i];
                var added = Control.Menu.Add(0, i, 0, new Java.Lang.String(item.Text));
                if (added != null && item.Icon != null)
                {
                    var handler = Xamarin.Forms.Internals.Registrar.Registered.GetHandlerForObject<IImageSourceHandler>(item.Icon);
                    var imageBitmap = handler != null ? await handler.LoadImageAsync(item.Icon, Context) : null;
                    if (imageBitmap != null)
                    {
                        added.SetIcon(new BitmapDrawable(this.Resources, imageBitmap));
                    }
                }
            }

            // The menu was rebuilt, so the selection is set again on the new items.
            UpdateSelectedItem();
        }

        private void UpdateTextColor()
        {
            if (Control == null || Element == null)
            {
                return;
            }

            int selectedColor = (int)Element.TabSelectedColor.ToAndroid();
            int unselectedColor = (int)Element.TabUnselectedColor.ToAndroid();

            // The first state that matches wins: an unchecked item gets the unselected colour and
            // a checked one the selected colour. The same list tints both text and icons.
            int[][] states = new int[][]
            {
            new int[] { -global::Android.Resource.Attribute.StateChecked },
            new int[] { global::Android.Resource.Attribute.StateChecked }
            };

            int[] colors = new int[]
            {
            unselectedColor,
            selectedColor
            };

            var csl = new ColorStateList(states, colors);
            Control.ItemTextColor = csl;
            Control.ItemIconTintList = csl;
        }

        private void UpdateSelectedItem()
        {
            if (Control == null || Element == null)
            {
                return;
            }

            Control.SelectedItemId = Element.SelectedItem;
        }

        /// <summary>
        /// Overrides the base, so any base call applies TabBackgroundColor to the bar instead of
        /// the element's BackgroundColor.
        /// </summary>
        protected override void UpdateBackgroundColor()
        {
            if (Control == null || Element == null)
            {
                return;
            }

            Control.SetBackgroundColor(Element.TabBackgroundColor.ToAndroid());
        }

        private void Handle_Tabbar_NavigationItemSelected(object sender, BottomNavigationView.ItemSelectedEventArgs e)
        {
            if (e.Item == null)
            {
                return;
            }

            var id = e.Item.ItemId;
            // Marking the event handled lets the bar show the tapped item as selected. The item
            // id, which equals the child index, is then written back to the element.
            e.Handled = true;

            Element.SelectedItem = id;
        }
    }
}
