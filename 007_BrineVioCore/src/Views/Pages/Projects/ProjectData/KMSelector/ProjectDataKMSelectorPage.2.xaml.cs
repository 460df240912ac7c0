using MvvmCross.Forms.Views;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using BrineVio.Core.ViewModels.Projects.ProjectData.KMSelector;
using BrineVio.Core.Views.Effects;
using BrineVio.Core.Views.ValueConverters;

using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BrineVio.Core.Views.Pages.Projects.ProjectData.KMSelector
{
    public partial class ProjectDataKMSelectorPage : MvxPopupPage<ProjectDataKMSelectorViewModel>
    {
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
    }
}
