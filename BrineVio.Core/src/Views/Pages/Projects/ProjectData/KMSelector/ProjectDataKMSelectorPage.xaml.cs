/*
 * Shows a popup that slides in from the left and lists project data entries, with the page built
 * in code. InitializeComponent puts sizes, a margin and colour converters into the page resources.
 * It then creates a tap-to-close area, a status bar strip, a column header and a list whose rows
 * LoadItemTemplate builds from those resources. OnSizeAllocated places the four hidden views in
 * absolute units once a size is known, splitting the width between the panel and the closing area.
 * A picked row goes to the view model's ItemSelectedCommand, and a tap on the closing area runs
 * its CloseCommand.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using MvvmCross.Forms.Views;
using BrineVio.Core.ViewModels.Projects.ProjectData.KMSelector;
using BrineVio.Core.ViewModels.Projects.ProjectData.Items;
using BrineVio.Core.Views.Effects;
using BrineVio.Core.Views.ValueConverters;
using Seldenor.FormsKit;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BrineVio.Core.Views.Pages.Projects.ProjectData.KMSelector
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ProjectDataKMSelectorPage : MvxPopupPage<ProjectDataKMSelectorViewModel>
	{
		// Built by InitializeComponent below; the page has no XAML.
		private BoxView boxViewCancellable;
		private BoxView boxViewStatusBar;
		private Grid gridHeader;
		private ExtendedListView listView;

		/// <summary>
		/// The last size laid out. Both start at 0, so the first positive size always passes the
		/// unchanged-size check.
		/// </summary>
		double _lastWidth;
		double _lastHeight;

		public ProjectDataKMSelectorPage()
		{
			// This must run before any sizing, because OnSizeAllocated reads the page resources
			// and the four view fields this call fills.
			InitializeComponent();
		}


		protected override void OnViewModelSet()
		{
			base.OnViewModelSet();
			// This runs here rather than in the constructor because it reads ViewModel. On iOS the
			// safe area is used only on a phone whose device adapter reports insets.
			if (XamarinExtensions.IsiOS(this))
			{
				global::Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<global::Xamarin.Forms.PlatformConfiguration.iOS>(), XamarinExtensions.IsPhone(this) && ViewModel.DeviceInfoAdapter.SafeAreaInsets.HasValue);
			}
		}

		void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			if (e.SelectedItem == null)
			{
				return;
			}

			// Keep the item before clearing. Clearing raises ItemSelected again with null, which
			// the check above ignores, and it lets the same row be picked again.
			var selectedItem = e.SelectedItem;
			((ListView)sender).SelectedItem = null;

			// An entry of any other type is still cleared from the selection but runs no command.
			if (selectedItem is ProjectDataListItemViewModelBase selectedEntry)
			{
				ViewModel.ItemSelectedCommand.Execute(selectedEntry);
			}
		}

		protected override void OnSizeAllocated(double width, double height)
		{
			// A zero size comes before the page is measured. Returning keeps the cached size, so
			// the next real size is compared against the last one laid out.
			if (width <= 0 || height <= 0)
			{
				return;
			}

			// An unchanged size skips relayout, and also skips base.
			if (_lastWidth == width && _lastHeight == height)
			{
				return;
			}

			_lastWidth = width;
			_lastHeight = height;

			// Below 600 wide the panel takes 85%, otherwise 75%. At width 400 the panel is 340 and
			// the tap-to-close area is x=340, 60 wide. At width 800 they are 600 and 200.
			var cancelWidthPercentage = width < 600 ? .85 : .75;

			// These device values are in points. The status bar height offsets everything below
			// it, and the soft buttons height is kept free at the bottom.
			var statusBarHeight = ViewModel.DeviceInfoAdapter.StatusBarHeightInPoints;
			var softButtonsHeight = ViewModel.DeviceInfoAdapter.SoftButtonsBarHeightInPoints;
			// This is the 24 that InitializeComponent stored. The unboxing cast works only because
			// it was added as a double.
			var cellHeight = (double)Resources["cellHeight"];

			// Flags None make each rectangle absolute units, not proportions. Each view starts
			// hidden and is shown only once it has real bounds.
			AbsoluteLayout.SetLayoutFlags(boxViewCancellable, AbsoluteLayoutFlags.None);
			AbsoluteLayout.SetLayoutBounds(boxViewCancellable, new Rectangle(cancelWidthPercentage * _lastWidth, 0, _lastWidth * (1 - cancelWidthPercentage), _lastHeight));
			boxViewCancellable.IsVisible = true;

			AbsoluteLayout.SetLayoutFlags(boxViewStatusBar, AbsoluteLayoutFlags.None);
			// This fills the status bar area above the panel in the panel's background colour.
			AbsoluteLayout.SetLayoutBounds(boxViewStatusBar, new Rectangle(0, 0, _lastWidth * cancelWidthPercentage, statusBarHeight));
			boxViewStatusBar.IsVisible = true;

			AbsoluteLayout.SetLayoutFlags(gridHeader, AbsoluteLayoutFlags.None);
			// The header sits right under that strip and is one cell tall, the same as the list's
			// 24-unit row height.
			AbsoluteLayout.SetLayoutBounds(gridHeader, new Rectangle(0, statusBarHeight, _lastWidth * cancelWidthPercentage, cellHeight));
			gridHeader.IsVisible = true;

			AbsoluteLayout.SetLayoutFlags(listView, AbsoluteLayoutFlags.None);
			// The list fills the space between the header and the soft buttons. Height 800, status
			// 20, soft 48, cell 44 gives 688.
			AbsoluteLayout.SetLayoutBounds(listView, new Rectangle(0, statusBarHeight + cellHeight, _lastWidth * cancelWidthPercentage, _lastHeight - statusBarHeight - softButtonsHeight - cellHeight));
			listView.IsVisible = true;

			// base runs only after the bounds are set, and only for a changed positive size.
			base.OnSizeAllocated(width, height);
		}

        /// <summary>
        /// Resources come first because the converters and the row template look them up.
        /// Background taps are switched off, so the popup closes only through the right-hand
        /// BoxView's CloseCommand binding.
        /// </summary>
        private void InitializeComponent()
        {
            const double cellHeight = 24d;
            const double columnWidth = 60d;
            var cellItemMargin = new Thickness(0d);

            var resources = new ResourceDictionary();
            Resources = resources;
            resources.Add("cellHeight", cellHeight);
            resources.Add("columnWidth", columnWidth);
            resources.Add("cellItemMargin", cellItemMargin);

            var projectDataToColor = new ProjectDataToColorConverter
            {
                CustomColor = GetColorResource("colorProjectValueFont"),
                DefaultColor = Color.Default
            };
            resources.Add("projectDataToColor", projectDataToColor);

            var projectDataToDiffColor = new ProjectDataToColorConverter
            {
                CustomColor = GetColorResource("colorProjectValueFont"),
                DefaultColor = Color.Default,
                DiffNegativeColor = GetColorResource("colorNegativeValueFont")
            };
            resources.Add("projectDataToDiffColor", projectDataToDiffColor);

            resources.Add("projectDataToFontSize", new ProjectDataToFontSizeConverter());

            var booleanToBackgroundColor = new BooleanTemplatedConverter<Color>
            {
                True = GetColorResource("colorMenuHeader"),
                False = Color.Default
            };
            resources.Add("booleanToBackgroundColor", booleanToBackgroundColor);

            CloseWhenBackgroundIsClicked = false;
            HasSystemPadding = false;

            Animation = new MoveAnimation
            {
                PositionIn = MoveAnimationOptions.Left,
                PositionOut = MoveAnimationOptions.Left,
                DurationIn = 125,
                DurationOut = 125,
                EasingIn = Easing.CubicOut,
                EasingOut = Easing.CubicIn,
                HasBackgroundAnimation = true
            };

            var layout = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            layout.Effects.Add(new ShadowEffect { Color = Color.Black });

            boxViewCancellable = new BoxView { IsVisible = false };
            var closeGesture = new TapGestureRecognizer();
            closeGesture.SetBinding(TapGestureRecognizer.CommandProperty, "CloseCommand");
            boxViewCancellable.GestureRecognizers.Add(closeGesture);
            layout.Children.Add(boxViewCancellable);

            boxViewStatusBar = new BoxView
            {
                BackgroundColor = GetColorResource("colorBackgroundLighter"),
                HeightRequest = 0d,
                IsVisible = false
            };
            layout.Children.Add(boxViewStatusBar);

            gridHeader = new Grid
            {
                Padding = new Thickness(12d, 0d),
                BackgroundColor = GetColorResource("colorBackgroundLighter"),
                IsVisible = false
            };
            gridHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = columnWidth });
            gridHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = 1 });
            gridHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = columnWidth });
            gridHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = 1 });
            gridHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridHeader.RowDefinitions.Add(new RowDefinition { Height = cellHeight });

            var labelHpos = CreateHeaderLabel("Resources[ProjectDataPageLabelHpos]", cellItemMargin);
            Grid.SetColumn(labelHpos, 0);
            Grid.SetRow(labelHpos, 0);
            gridHeader.Children.Add(labelHpos);

            var separatorFirst = new BoxView
            {
                HeightRequest = cellHeight,
                Color = GetColorResource("colorMenuHeader")
            };
            Grid.SetColumn(separatorFirst, 1);
            Grid.SetRow(separatorFirst, 0);
            gridHeader.Children.Add(separatorFirst);

            var labelUpos = CreateHeaderLabel("Resources[ProjectDataPageLabelUpos]", cellItemMargin);
            Grid.SetColumn(labelUpos, 2);
            Grid.SetRow(labelUpos, 0);
            gridHeader.Children.Add(labelUpos);

            var separatorSecond = new BoxView
            {
                HeightRequest = cellHeight,
                Color = GetColorResource("colorMenuHeader")
            };
            Grid.SetColumn(separatorSecond, 3);
            Grid.SetRow(separatorSecond, 0);
            gridHeader.Children.Add(separatorSecond);

            var labelText = CreateHeaderLabel("Resources[ProjectDataPageLabelText]", cellItemMargin);
            Grid.SetColumn(labelText, 4);
            Grid.SetRow(labelText, 0);
            gridHeader.Children.Add(labelText);

            layout.Children.Add(gridHeader);

            listView = new ExtendedListView
            {
                SeparatorVisibility = SeparatorVisibility.None
            };
            listView.SetBinding(ListView.ItemsSourceProperty, "ProjectDataList");
            listView.ItemSelected += Handle_ItemSelected;
            listView.BackgroundColor = GetColorResource("colorBackgroundLighter");
            listView.RowHeight = 24;

            var itemTemplate = new DataTemplate();
            var itemTemplateLoader = new ProjectDataItemTemplate
            {
                parentValues = new object[] { itemTemplate, listView, layout, this },
                root = this
            };
            ((IDataTemplate)itemTemplate).LoadTemplate = itemTemplateLoader.LoadDataTemplate;
            listView.ItemTemplate = itemTemplate;
            layout.Children.Add(listView);

            Content = layout;
        }

        private static Label CreateHeaderLabel(string textPath, Thickness margin)
        {
            var label = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Margin = margin,
                VerticalTextAlignment = TextAlignment.Center
            };
            // The path resolves against the page's binding context, so header text comes from the
            // view model.
            label.SetBinding(Label.TextProperty, textPath);
            return label;
        }

        private static Color GetColorResource(string key)
        {
            // Throws if the application resources lack the key or hold a non-Color value.
            return (Color)Application.Current.Resources[key];
        }

        /// <summary>
        /// Each call makes a new cell. Its grid repeats gridHeader's padding and column widths, so
        /// each value sits under its heading.
        /// </summary>
        private object LoadItemTemplate()
        {
            var grid = new Grid
            {
                Padding = new Thickness(12d, 0d)
            };

            // Columns 1 and 3 are the one-unit dividers. The label and separator column indexes
            // below must match this layout.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = FindGridLength("columnWidth") });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = FindGridLength("columnWidth") });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = FindGridLength("cellHeight") });

            // Each label binds to the row entry's Hpos, Upos or MainText, in the header's column
            // order.
            grid.Children.Add(CreateItemLabel("Hpos", 0));
            grid.Children.Add(CreateSeparator(1));
            grid.Children.Add(CreateItemLabel("Upos", 2));
            grid.Children.Add(CreateSeparator(3));
            grid.Children.Add(CreateItemLabel("MainText", 4));

            return new ViewCell
            {
                View = grid
            };
        }

        private Label CreateItemLabel(string textPath, int column)
        {
            // Tail truncation keeps long values on one line inside the fixed 24-unit row.
            var label = new Label
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                Margin = (Thickness)FindResource("cellItemMargin"),
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(label, 0);
            Grid.SetColumn(label, column);
            // Binding to "." passes the whole entry to the converter, so each row's size and
            // colour come from its own data.
            label.SetBinding(Label.FontSizeProperty, new Binding(".", converter: (IValueConverter)FindResource("projectDataToFontSize")));
            label.SetBinding(Label.TextColorProperty, new Binding(".", converter: (IValueConverter)FindResource("projectDataToColor")));
            label.SetBinding(Label.TextProperty, new Binding(textPath));
            return label;
        }

        /// <summary>
        /// colorMenuHeader is not among the page resources, so FindResource falls through to the
        /// application resources for it.
        /// </summary>
        private BoxView CreateSeparator(int column)
        {
            var separator = new BoxView
            {
                HeightRequest = Convert.ToDouble(FindResource("cellHeight")),
                Color = (Color)FindResource("colorMenuHeader")
            };
            Grid.SetRow(separator, 0);
            Grid.SetColumn(separator, column);
            return separator;
        }

        private GridLength FindGridLength(string key)
        {
            var value = FindResource(key);
            // Accepts a GridLength or a plain number. A numeric resource of 120 becomes an
            // absolute width of 120.
            return value is GridLength length ? length : new GridLength(Convert.ToDouble(value));
        }

        private object FindResource(string key)
        {
            // Page resources take precedence over application resources. Null means neither has
            // the key, and casting that to Thickness or Color throws, so every key used here must
            // exist.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }

        /// <summary>
        /// Loader behind the list's item template: every call builds a new row through the page's
        /// LoadItemTemplate.
        /// </summary>
        private class ProjectDataItemTemplate
        {
            internal object[] parentValues;
            internal ProjectDataKMSelectorPage root;

            internal object LoadDataTemplate()
            {
                return root.LoadItemTemplate();
            }
        }
	}
}
