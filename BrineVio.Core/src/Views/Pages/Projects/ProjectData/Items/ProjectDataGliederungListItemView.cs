/*
 * Builds one list row for project data that shows four outline text levels next to the base
 * class's HposLabel, UposLabel, MeLabel, SollLabel, IstLabel, DiffLabel and image indicator,
 * arranged as a grid whose shape depends on device form. The constructor reads the device form
 * once, creates the labels, defines columns and rows, and then places children, whose column
 * indices only make sense against the definitions set just before. On tablets the four levels sit
 * side by side in one row, and each item resizes the first three columns from its text lengths. On
 * phones the levels stack in four rows, each behind an arrow indicator that is visible only when
 * its text is non-empty. Each time the binding context changes, font size, weight and color come
 * from converters applied to the whole view model, and the texts are copied from its list.
 */
using BrineVio.Core.ViewModels.Projects.ProjectData.Items;

using MvvmCross;
using MvvmCross.Base;

using Xamarin.Forms;

using Seldenor.FormsKit;
using Seldenor.FormsKit.ResourceFonts;

using BrineVio.Core.Views.Effects;

namespace BrineVio.Core.Views.Pages.Projects.ProjectData.Items
{
	/// <summary>
	/// Acts as a grid, since it sets ColumnDefinitions, RowDefinitions and spacing on itself and
	/// places every child by row and column.
	/// </summary>
	public class ProjectDataGliederungListItemView : ProjectDataListItemViewBase
	{
		/// <summary>
		/// Read once in the constructor; the column layout, the child placement and
		/// OnBindingContextChanged all branch on it, so the three must stay in step.
		/// </summary>
		private readonly bool _isTablet;

		protected override double CellHeight => HeightCellSmall;

		/// <summary>
		/// A direct cast, so a binding context of another type throws; it is only read after the
		/// null check in OnBindingContextChanged.
		/// </summary>
		private ProjectDataGliederungListItemViewModel GliederungViewModel => (ProjectDataGliederungListItemViewModel)BindingContext;

		private Label Gliederung1Label
		{
			get;
			set;
		}
		private Label Gliederung2Label
		{
			get;
			set;
		}
		private Label Gliederung3Label
		{
			get;
			set;
		}
		private Label Gliederung4Label
		{
			get;
			set;
		}
		/// <summary>
		/// The four indicators are created only on phones and stay null on tablets, so any use must
		/// sit behind a !_isTablet check.
		/// </summary>
		private Label Gliederung1Indicator
		{
			get;
			set;
		}
		private Label Gliederung2Indicator
		{
			get;
			set;
		}
		private Label Gliederung3Indicator
		{
			get;
			set;
		}
		private Label Gliederung4Indicator
		{
			get;
			set;
		}

		/// <summary>
		/// The order matters: the labels must exist before layout places them, and the column
		/// definitions must exist before the indices used in InitGliederungGridLayout mean
		/// anything.
		/// </summary>
		public ProjectDataGliederungListItemView()
		{
			_isTablet = this.IsTablet();

			InitGliederungProperties();
			InitGliederungGridProperties();
			InitGliederungGridLayout();
		}

		private void InitGliederungProperties()
		{
			Gliederung1Label = new Label
			{
				LineBreakMode = LineBreakMode.TailTruncation,
				VerticalTextAlignment = TextAlignment.Center,

				FontSize = FontSize,
			};
			Gliederung2Label = new Label
			{
				LineBreakMode = LineBreakMode.TailTruncation,
				VerticalTextAlignment = TextAlignment.Center,

				FontSize = FontSize,
			};
			Gliederung3Label = new Label
			{
				LineBreakMode = LineBreakMode.TailTruncation,
				VerticalTextAlignment = TextAlignment.Center,

				FontSize = FontSize,
			};
			Gliederung4Label = new Label
			{
				LineBreakMode = LineBreakMode.TailTruncation,
				VerticalTextAlignment = TextAlignment.Center,

				FontSize = FontSize,
			};

			// Arrow glyphs that mark each stacked level in the phone layout; the tablet layout has
			// no place for them.
			if (!_isTablet)
			{
				Gliederung1Indicator = new Label
				{
					Text = FontAwesomeSolid.AngleRight,
					FontFamily = (OnPlatform<string>)Application.Current.Resources["fontAwesome5"],
					TextColor = (Color)Application.Current.Resources["colorMenuHeader"],

					VerticalTextAlignment = TextAlignment.Center,

					FontSize = FontSize,
				};
				Gliederung2Indicator = new Label
				{
					Text = FontAwesomeSolid.AngleRight,
					FontFamily = (OnPlatform<string>)Application.Current.Resources["fontAwesome5"],
					TextColor = (Color)Application.Current.Resources["colorMenuHeader"],

					VerticalTextAlignment = TextAlignment.Center,

					FontSize = FontSize,
				};
				Gliederung3Indicator = new Label
				{
					Text = FontAwesomeSolid.AngleRight,
					FontFamily = (OnPlatform<string>)Application.Current.Resources["fontAwesome5"],
					TextColor = (Color)Application.Current.Resources["colorMenuHeader"],

					VerticalTextAlignment = TextAlignment.Center,

					FontSize = FontSize,
				};
				Gliederung4Indicator = new Label
				{
					Text = FontAwesomeSolid.AngleRight,
					FontFamily = (OnPlatform<string>)Application.Current.Resources["fontAwesome5"],
					TextColor = (Color)Application.Current.Resources["colorMenuHeader"],

					VerticalTextAlignment = TextAlignment.Center,

					FontSize = FontSize,
				};
			}
		}

		/// <summary>
		/// Tablet gets 22 columns and 2 rows, phone gets 20 columns and 4 rows; every Width = 1
		/// column holds a vertical separator.
		/// </summary>
		private void InitGliederungGridProperties()
		{
			HorizontalOptions = LayoutOptions.FillAndExpand;

			MinimumHeightRequest = HeightCellSmall;

			Padding = 0;
			RowSpacing = 0;
			ColumnSpacing = 4;

			if (_isTablet)
			{
				// Columns 5 to 7 start at ColumnShortWidth and are overwritten per item in
				// OnBindingContextChanged, while the star column 8 takes whatever width remains
				// for the fourth level.
				ColumnDefinitions = new ColumnDefinitionCollection
				{
					new ColumnDefinition { Width = HorizontalPadding },
					new ColumnDefinition { Width = ColumnWidth },
					new ColumnDefinition { Width = 1 },
					new ColumnDefinition { Width = ColumnWidth },
					new ColumnDefinition { Width = 1 },
					new ColumnDefinition { Width = ColumnShortWidth },
					new ColumnDefinition { Width = ColumnShortWidth },
					new ColumnDefinition { Width = ColumnShortWidth },
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = 1 },
					new ColumnDefinition { Width = ColumnWidth },
					new ColumnDefinition { Width = 1 },
					new ColumnDefinition { Width = ColumnWidth },
					new ColumnDefinition { Width = 1 },
					new ColumnDefinition { Width = ColumnWidth },
					new ColumnDefinition { Width = 1 },
					new ColumnDefinition { Width = ColumnWidth },
					new ColumnDefinition { Width = 1 },
					new ColumnDefinition { Width = (double)Application.Current.Resources["sizeButtonIconSmall"] },
					new ColumnDefinition { Width = 1 },
					new ColumnDefinition { Width = (double)Application.Current.Resources["sizeButtonIconSmall"] },
					new ColumnDefinition { Width = HorizontalPadding },
				};
				RowDefinitions = new RowDefinitionCollection
				{
					new RowDefinition { Height = HeightCellSmall },
					new RowDefinition { Height = GridLength.Auto }
				};
				return;
			}

			// Column 5 is a fixed 12 units for the arrow indicators, and the star column 6 holds
			// all four stacked level labels.
			ColumnDefinitions = new ColumnDefinitionCollection
			{
				new ColumnDefinition { Width = HorizontalPadding },
				new ColumnDefinition { Width = ColumnWidth },
				new ColumnDefinition { Width = 1 },
				new ColumnDefinition { Width = ColumnWidth },
				new ColumnDefinition { Width = 1 },
				new ColumnDefinition { Width = 12 },
				new ColumnDefinition { Width = GridLength.Star },
				new ColumnDefinition { Width = 1 },
				new ColumnDefinition { Width = ColumnWidth },
				new ColumnDefinition { Width = 1 },
				new ColumnDefinition { Width = ColumnWidth },
				new ColumnDefinition { Width = 1 },
				new ColumnDefinition { Width = ColumnWidth },
				new ColumnDefinition { Width = 1 },
				new ColumnDefinition { Width = ColumnWidth },
				new ColumnDefinition { Width = 1 },
				new ColumnDefinition { Width = (double)Application.Current.Resources["sizeButtonIconSmall"] },
				new ColumnDefinition { Width = 1 },
				new ColumnDefinition { Width = (double)Application.Current.Resources["sizeButtonIconSmall"] },
				new ColumnDefinition { Width = HorizontalPadding },
			};
			// Only the first row has a fixed height; the auto rows let the stacked levels extend
			// the row downward.
			RowDefinitions = new RowDefinitionCollection
			{
				new RowDefinition { Height = HeightCellSmall },
				new RowDefinition { Height = GridLength.Auto },
				new RowDefinition { Height = GridLength.Auto },
				new RowDefinition { Height = GridLength.Auto }	
			};
		}

		public void InitGliederungGridLayout()
		{
			if (_isTablet)
			{
				// Added first so it lies beneath everything else, spanning all 22 columns and both
				// rows.
				AddToGrid(BackgroundSelectionView, row: 0, column: 0, rowSpan: 2, columnSpan: 22);

				AddToGrid(HposLabel, row: 0, column: 1);
				AddToGrid(CreateVerticalSeparator(), row: 0, column: 2, rowSpan: 2);

				AddToGrid(UposLabel, row: 0, column: 3);
				AddToGrid(CreateVerticalSeparator(), row: 0, column: 4, rowSpan: 2);

				AddToGrid(Gliederung1Label, row: 0, column: 5);
				AddToGrid(Gliederung2Label, row: 0, column: 6);
				AddToGrid(Gliederung3Label, row: 0, column: 7);
				AddToGrid(Gliederung4Label, row: 0, column: 8);
				// Every separator spans all rows so the vertical lines run through the full row
				// height.
				AddToGrid(CreateVerticalSeparator(), row: 0, column: 9, rowSpan: 2);

				AddToGrid(MeLabel, row: 0, column: 10);
				AddToGrid(CreateVerticalSeparator(), row: 0, column: 11, rowSpan: 2);

				AddToGrid(SollLabel, row: 0, column: 12);
				AddToGrid(CreateVerticalSeparator(), row: 0, column: 13, rowSpan: 2);

				AddToGrid(IstLabel, row: 0, column: 14);
				AddToGrid(CreateVerticalSeparator(), row: 0, column: 15, rowSpan: 2);

				AddToGrid(DiffLabel, row: 0, column: 16);
				AddToGrid(CreateVerticalSeparator(), row: 0, column: 17, rowSpan: 2);

				AddToGrid(ImagesIndicatorLabel, row: 0, column: 18);
				AddToGrid(CreateVerticalSeparator(), row: 0, column: 19, rowSpan: 2);

				AddToGrid(GetNewGliederungButton(), row: 0, column: 20);

				// Spans columns 9 to 19, from the separator after the levels up to the separator
				// before the add button, and is added last so it lies on top of those columns but
				// leaves the button in column 20 uncovered.
				AddToGrid(EditSelectionView, row: 0, column: 9, rowSpan: 2, columnSpan: 11);

				return;
			}

			// Same layering as the tablet branch, but over 20 columns and 4 rows.
			AddToGrid(BackgroundSelectionView, row: 0, column: 0, rowSpan: 4, columnSpan: 20);

			AddToGrid(HposLabel, row: 0, column: 1);
			AddToGrid(CreateVerticalSeparator(), row: 0, column: 2, rowSpan: 4);

			AddToGrid(UposLabel, row: 0, column: 3);
			AddToGrid(CreateVerticalSeparator(), row: 0, column: 4, rowSpan: 4);

			AddToGrid(Gliederung1Indicator, row: 0, column: 5);
			AddToGrid(Gliederung2Indicator, row: 1, column: 5);
			AddToGrid(Gliederung3Indicator, row: 2, column: 5);
			AddToGrid(Gliederung4Indicator, row: 3, column: 5);
			AddToGrid(Gliederung1Label, row: 0, column: 6);
			AddToGrid(Gliederung2Label, row: 1, column: 6);
			AddToGrid(Gliederung3Label, row: 2, column: 6);
			AddToGrid(Gliederung4Label, row: 3, column: 6);
			AddToGrid(CreateVerticalSeparator(), row: 0, column: 7, rowSpan: 4);

			AddToGrid(MeLabel, row: 0, column: 8);
			AddToGrid(CreateVerticalSeparator(), row: 0, column: 9, rowSpan: 4);

			AddToGrid(SollLabel, row: 0, column: 10);
			AddToGrid(CreateVerticalSeparator(), row: 0, column: 11, rowSpan: 4);

			AddToGrid(IstLabel, row: 0, column: 12);
			AddToGrid(CreateVerticalSeparator(), row: 0, column: 13, rowSpan: 4);

			AddToGrid(DiffLabel, row: 0, column: 14);
			AddToGrid(CreateVerticalSeparator(), row: 0, column: 15, rowSpan: 4);

			AddToGrid(ImagesIndicatorLabel, row: 0, column: 16);
			AddToGrid(CreateVerticalSeparator(), row: 0, column: 17, rowSpan: 4);

			AddToGrid(GetNewGliederungButton(), row: 0, column: 18);

			// Covers columns 7 to 17, again stopping short of the add button in column 18.
			AddToGrid(EditSelectionView, row: 0, column: 7, rowSpan: 4, columnSpan: 11);
		}

		/// <summary>
		/// Each call creates a new plus icon label; tapping it runs AddNewCommand on the binding
		/// context, passing the binding context itself through the "." path.
		/// </summary>
		private View GetNewGliederungButton()
		{
			var label = new ExtendedLabel
			{
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.Center,
				Text = FontAwesomeSolid.Plus,
				FontFamily = (OnPlatform<string>)Application.Current.Resources["fontAwesome5"],
				FontSize = 12
			};
			// Gives the label a ripple color and marks it clickable for the selectable effect.
			SelectableEffect.SetColor(label, (Color)Application.Current.Resources["colorRipple"]);
			SelectableEffect.SetIsClickable(label, true);
			label.Effects.Add(new TransparentSelectableEffect());

			label.SetBinding(ExtendedLabel.TapCommandProperty, "AddNewCommand");
			label.SetBinding(ExtendedLabel.TapCommandParameterProperty, ".");

			return label;
		}

		/// <summary>
		/// Every property that depends on the item is set again here, so a reused row shows no
		/// values from its previous item; a null context returns early and keeps the old values.
		/// </summary>
		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			if (BindingContext == null)
			{
				return;
			}

			// Each chained assignment evaluates the converter once and passes the same value to
			// all four labels from right to left.
			Gliederung4Label.FontSize = Gliederung3Label.FontSize = Gliederung2Label.FontSize = Gliederung1Label.FontSize = ProjectDataToFontSize.SimpleConvert<double>(BindingContext);
			Gliederung4Label.FontAttributes = Gliederung3Label.FontAttributes = Gliederung2Label.FontAttributes = Gliederung1Label.FontAttributes = ProjectDataToFontAttributes.SimpleConvert<FontAttributes>(BindingContext);
			Gliederung4Label.TextColor = Gliederung3Label.TextColor = Gliederung2Label.TextColor = Gliederung1Label.TextColor = ProjectDataToColor.SimpleConvert<Color>(BindingContext);

			// Gliederungs must hold at least four entries, or these lookups throw.
			Gliederung1Label.Text = GliederungViewModel.Gliederungs[0];
			Gliederung2Label.Text = GliederungViewModel.Gliederungs[1];
			Gliederung3Label.Text = GliederungViewModel.Gliederungs[2];
			Gliederung4Label.Text = GliederungViewModel.Gliederungs[3];
			
			if (_isTablet)
			{
				// Only columns 5 to 7 are sized from text; the fourth level lives in the star
				// column and takes the rest.
				ColumnDefinitions[5].Width = CalculateGliederungWidth(GliederungViewModel.Gliederungs[0]);
				ColumnDefinitions[6].Width = CalculateGliederungWidth(GliederungViewModel.Gliederungs[1]);
				ColumnDefinitions[7].Width = CalculateGliederungWidth(GliederungViewModel.Gliederungs[2]);

				return;
			}

			// The arrows copy size and weight from the first label so they match the text, but
			// they keep the resource color set at creation.
			Gliederung4Indicator.FontSize = Gliederung3Indicator.FontSize = Gliederung2Indicator.FontSize = Gliederung1Indicator.FontSize = Gliederung1Label.FontSize;
			Gliederung4Indicator.FontAttributes = Gliederung3Indicator.FontAttributes = Gliederung2Indicator.FontAttributes = Gliederung1Indicator.FontAttributes = Gliederung1Label.FontAttributes;

			// A level that is null or empty hides its arrow, so a row with two levels shows only
			// two arrows.
			Gliederung1Indicator.IsVisible = !string.IsNullOrEmpty(GliederungViewModel.Gliederungs[0]);
			Gliederung2Indicator.IsVisible = !string.IsNullOrEmpty(GliederungViewModel.Gliederungs[1]);
			Gliederung3Indicator.IsVisible = !string.IsNullOrEmpty(GliederungViewModel.Gliederungs[2]);
			Gliederung4Indicator.IsVisible = !string.IsNullOrEmpty(GliederungViewModel.Gliederungs[3]);
		}

		/// <summary>
		/// Clamps the character count into 60 to 120 and uses it directly as an absolute width
		/// through the implicit double-to-GridLength conversion; null or "abc" give 60, 80
		/// characters give 80, and 200 give 120. The width comes from character count, not from
		/// measured text width.
		/// </summary>
		private GridLength CalculateGliederungWidth(string value)
		{
			var length = value?.Length ?? 0;

			if (length < 60)
			{
				return 60;
			}

			if (length > 120)
			{
				return 120;
			}

			return length;
		}
	}
}
