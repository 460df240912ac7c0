using System;
using MvvmCross;
using MvvmCross.Forms.Views;
using BrineVio.Core.ViewModels;
using Rg.Plugins.Popup;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using MvvmCross.ViewModels;
using BrineVio.Core.ViewModels.Projects.ProjectData.KMSelector;

namespace BrineVio.Core.Views.Pages.Projects.ProjectData.KMSelector
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProjectDataKMSelectorPage : MvxPopupPage<ProjectDataKMSelectorViewModel>
    {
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
    }
}
