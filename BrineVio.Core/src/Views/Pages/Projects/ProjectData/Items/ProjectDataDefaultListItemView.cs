/*
 * Builds one row of a project data list as a Xamarin.Forms grid: a wide wrapping text cell sits
 * between narrow value cells, with one-unit separator columns between them. The constructor
 * creates the text label, defines the columns and rows, and then places the base class's labels
 * and selection views by column index. Each time the binding context changes, the text label is
 * rebuilt from the view model as a three-part formatted string. The other labels come from the
 * base class and are not set here.
 */
using System;
using Seldenor.FormsKit.ResourceFonts;
using Xamarin.Forms;
using static BrineVio.Core.AResources.Constants.Constants;

namespace BrineVio.Core.Views.Pages.Projects.ProjectData.Items
{
    public sealed class ProjectDataDefaultListItemView : ProjectDataListItemViewBase
    {

        protected override double CellHeight => HeightCellNormal;

        private Label TextLabel { get; set; }

        public ProjectDataDefaultListItemView()
        {
            // TextLabel must be created before InitDefaultGridLayout runs, or that method would
            // hand a null label to AddToGrid.
            InitDefaultProperties();
            InitDefaultGridProperties();
            InitDefaultGridLayout();
        }

        private void InitDefaultProperties()
        {
            // With word wrapping on, long text grows downward instead of being cut off, and
            // centering keeps a short line level with the value cells beside it.
            TextLabel = new Label { LineBreakMode = LineBreakMode.WordWrap, VerticalTextAlignment = TextAlignment.Center};
        }
        private void InitDefaultGridProperties()
        {
            HorizontalOptions = LayoutOptions.FillAndExpand;
            // This matches the fixed height of the first row below.
            MinimumHeightRequest = SideMenuButtonHeight;
            Padding = 0;
            RowSpacing = 0;
            ColumnSpacing = 4.0;
            // There are 19 columns, indexed 0 to 18: padding at both ends, value and icon columns
            // at odd indexes, and one-unit separator columns at even indexes 2 to 16. Only index 5
            // is Star, so the text column takes all the width the fixed columns leave.
            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition {Width = HorizontalPadding},
                new ColumnDefinition {Width = ColumnWidth},
                new ColumnDefinition {Width = 1},
                new ColumnDefinition {Width = ColumnWidth},
                new ColumnDefinition {Width = 1},
                new ColumnDefinition {Width = GridLength.Star},
                new ColumnDefinition {Width = 1},
                new ColumnDefinition {Width = ColumnWidth},
                new ColumnDefinition {Width = 1},
                new ColumnDefinition {Width = ColumnWidth},
                new ColumnDefinition {Width = 1},
                new ColumnDefinition {Width = ColumnWidth},
                new ColumnDefinition {Width = 1},
                new ColumnDefinition {Width = ColumnWidth},
                new ColumnDefinition {Width = 1},
                new ColumnDefinition {Width = (double)Application.Current.Resources["sizeButtonIconSmall"]},
                new ColumnDefinition {Width = 1},
                new ColumnDefinition {Width = (double)Application.Current.Resources["sizeButtonIconSmall"]},
                new ColumnDefinition {Width = HorizontalPadding}
            };
            // The first row has a fixed height and the second sizes to its content.
            RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition {Height = SideMenuButtonHeight},
                new RowDefinition {Height = GridLength.Auto}
            };
        }

        /// <summary>
        /// Indexes here must match the column definitions above; 9 + 10 = 19 equals the column
        /// count, and the edit view starts at 6, the separator right after the text, with 6 + 13 =
        /// 19.
        /// </summary>
        public void InitDefaultGridLayout()
        {
            //Background
            AddToGrid(BackgroundSelectionView, 0, 0, 2, 9 + 10);
            //HPOS
            AddToGrid(HposLabel, 0, 1);
            //Seperator
            AddToGrid(CreateVerticalSeparator(), 0, 2, 2);
            //UPOS
            AddToGrid(UposLabel, 0, 3);
            //Seperator
            AddToGrid(CreateVerticalSeparator(), 0, 4, 2);
            //TEXT
            AddToGrid(TextLabel, 0, 5, 2);
            //Seperator
            AddToGrid(CreateVerticalSeparator(), 0, 6, 2);
            //ME
            AddToGrid(MeLabel, 0, 7);
            //Seperator
            AddToGrid(CreateVerticalSeparator(), 0, 8, 2);
            //SOLL
            AddToGrid(SollLabel, 0, 9);
            //Seperator
            AddToGrid(CreateVerticalSeparator(), 0, 10, 2);
            //IST
            AddToGrid(IstLabel, 0, 11);
            //Seperator
            AddToGrid(CreateVerticalSeparator(), 0, 12, 2);
            //DIFF
            AddToGrid(DiffLabel, 0, 13);
            //Seperator
            AddToGrid(CreateVerticalSeparator(), 0, 14, 2);
            //IMAGES
            AddToGrid(ImagesIndicatorLabel, 0, 15);
            //Seperator
            AddToGrid(CreateVerticalSeparator(), 0, 16, 2);
            //Edit Selection View
            AddToGrid(EditSelectionView, 0, 6,2, 9 + 4);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // On a null context the method returns early, so the label keeps whatever formatted
            // text it had before.
            if (BindingContext == null)
                return;

            // The main text's weight, size and colour are all derived from the whole view model by
            // converters, so they can vary per item.
            var formatText = new FormattedString();
            formatText.Spans.Add(new Span
            {
                FontAttributes = ValueConverterExtensions.SimpleConvert<FontAttributes>(ProjectDataToFontAttributes, ViewModel),
                FontSize = ValueConverterExtensions.SimpleConvert<double>(ProjectDataToFontSize, ViewModel),
                TextColor = ValueConverterExtensions.SimpleConvert<Color>(ProjectDataToColor, ViewModel),
                Text = ViewModel.MainText
            });
            // The separator text is produced by a converter from AdditionalText, so it can depend
            // on whether there is any additional text.
            formatText.Spans.Add(new Span
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Text = ValueConverterExtensions.SimpleConvert<string>(AdditionalTextToSeparator, ViewModel.AdditionalText)
            });
            formatText.Spans.Add(new Span
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Text = ViewModel.AdditionalText
            });
            // A new FormattedString replaces the old one on every change, so spans never pile up
            // when a row is reused.
            TextLabel.FormattedText = formatText;
        }

    }
}
