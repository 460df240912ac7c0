/*
 * Holds the data for a tab bar as bindable properties: a list of options, each with text and an
 * icon, plus a selected index and three colours. Nothing here draws the tabs. The view stores this
 * state, raises SelectedItemChanged when the index changes through its property setter, and passes
 * its binding context down to the options so their own bindings resolve.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace BrineVio.Core.Views
{

    /// <summary>
    /// Child elements written inside the view in XAML are added to Children.
    /// </summary>
    [ContentProperty(nameof(TabsView.Children))]
    public class TabsView : View
    {
        /// <summary>
        /// Options are plain bindable objects, not child views, so they get a binding context only
        /// through OnBindingContextChanged. The list can be replaced and starts empty.
        /// </summary>
        public IList<TabsViewOption> Children { get; set; }

        /// <summary>
        /// Two-way, so a selection made in the view can flow back to the bound source. The default
        /// index is 0.
        /// </summary>
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(int), typeof(TabsView), 0, BindingMode.TwoWay);

        public int SelectedItem
        {
            get => (int)GetValue(SelectedItemProperty);
            set
            {
                // Compares with the current value, so setting the same index again raises no
                // event.
                var oldSelectedItem = SelectedItem;

                if(value != oldSelectedItem)
                {
                    SetValue(SelectedItemProperty, value);

                    RaiseSelectedItemChanged(value);
                }
            }
        }

        /// <summary>
        /// Fires only from the setter above. A value pushed in by a binding goes through SetValue
        /// directly and never passes through that setter.
        /// </summary>
        public event EventHandler<int> SelectedItemChanged;

        protected void RaiseSelectedItemChanged(int value)
        {
            SelectedItemChanged?.Invoke(this, value);
        }

        public TabsView()
        {
            Children = new List<TabsViewOption>();
        }


        public static readonly BindableProperty TabBackgroundColorProperty = BindableProperty.Create(nameof(TabBackgroundColor), typeof(Color), typeof(TabsView), Color.Default, BindingMode.OneWay);

        public Color TabBackgroundColor
        {
            get => (Color)GetValue(TabBackgroundColorProperty);
            set => SetValue(TabBackgroundColorProperty, value);
        }

        public static readonly BindableProperty TabSelectedColorProperty = BindableProperty.Create(nameof(TabSelectedColor), typeof(Color), typeof(TabsView), Color.Default, BindingMode.OneWay);

        public Color TabSelectedColor
        {
            get => (Color)GetValue(TabSelectedColorProperty);
            set => SetValue(TabSelectedColorProperty, value);
        }

        public static readonly BindableProperty TabUnselectedColorProperty = BindableProperty.Create(nameof(TabUnselectedColor), typeof(Color), typeof(TabsView), Color.Default, BindingMode.OneWay);

        public Color TabUnselectedColor
        {
            get => (Color)GetValue(TabUnselectedColorProperty);
            set => SetValue(TabUnselectedColorProperty, value);
        }




        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Copies the new context to each option present at that moment. Options added later
            // receive it only at the next context change.
            foreach (var item in Children)
            {
                SetInheritedBindingContext(item, BindingContext);
            }
        }


    }

    public class TabsViewOption : BindableObject
    {
        /// <summary>
        /// Text defaults to an empty string and Icon to null.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(TabsViewOption), string.Empty, BindingMode.OneWay);

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(FileImageSource), typeof(TabsViewOption), default(FileImageSource), BindingMode.OneWay);

        public FileImageSource Icon
        {
            get => (FileImageSource)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }
    }

}
