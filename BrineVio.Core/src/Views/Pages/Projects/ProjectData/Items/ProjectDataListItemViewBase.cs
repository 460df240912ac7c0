/*
 * Builds the shared cell layout for project data list rows as a Grid subclass. A static
 * constructor fills a process-wide memory cache with value converters built from application
 * resources, and the converter properties read them back by key. Each instance creates its labels,
 * selection boxes and tap recognizer up front, but does not add them to Children; AddToGrid and
 * CreateVerticalSeparator are there to arrange them. When the binding context changes, the view
 * detaches from the previous item, copies the new item's values into the labels by hand and
 * subscribes to PropertyChanged so a fixed set of properties keeps updating.
 */
using System;
using System.ComponentModel;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;
using MvvmCross.ViewModels;
using BrineVio.Core.ViewModels.Projects.ProjectData.Items;
using BrineVio.Core.Views.Effects;
using BrineVio.Core.Views.ValueConverters;
using Seldenor.FormsKit;
using Xamarin.Forms;

namespace BrineVio.Core.Views.Pages.Projects.ProjectData.Items
{
    public abstract class ProjectDataListItemViewBase : Grid
    {
        protected const double HeightCellSmall = 18;
        protected const double HeightCellNormal = 24;
        protected const double ColumnWidth = 60;
        protected const double ColumnShortWidth = 50;

        /// <summary>
        /// Shared by every instance and subclass; it is filled once in the static constructor, so
        /// each converter object is reused across all rows.
        /// </summary>
        protected static readonly IMemoryCache convertersCache;

        /// <summary>
        /// Read by InitBaseProperties during the base constructor, before any derived constructor
        /// body runs, so an override must not depend on state that constructor sets.
        /// </summary>
        protected abstract double CellHeight { get; }
        /// <summary>
        /// Holds the currently subscribed item; it is set and cleared only in
        /// OnBindingContextChanged and is null while nothing is bound.
        /// </summary>
        protected ProjectDataListItemViewModelBase ViewModel { get; private set; }

        protected static double HorizontalPadding { get; }
        /// <summary>
        /// Initial label size: the platform's default Label size on tablets and 12 elsewhere.
        /// OnBindingContextChanged replaces it per item.
        /// </summary>
        protected static double FontSize { get; }

        /// <summary>
        /// Runs once, on first use of the type, and reads Application.Current.Resources, so the
        /// application and these resource keys must exist by then. A missing key or wrong cast
        /// throws here and surfaces as TypeInitializationException on every later use of the type.
        /// </summary>
        static ProjectDataListItemViewBase()
        {
            convertersCache = new MemoryCache(new MemoryCacheOptions());

            convertersCache.Set("projectDataToFontAttributes", new ProjectDataToFontAttributesConverter());
            convertersCache.Set("projectDataToColor", new ProjectDataToColorConverter()
            {
                CustomColor = (Color)Application.Current.Resources["colorProjectValueFont"],
                DefaultColor = Color.Default
            });
            convertersCache.Set("projectDataToDiffColor", new ProjectDataToColorConverter()
            {
                CustomColor = (Color)Application.Current.Resources["colorProjectValueFont"],
                DefaultColor = Color.Default,
                DiffNegativeColor = (Color)Application.Current.Resources["colorNegativeValueFont"]
            });
            convertersCache.Set("projectDataToFontSize", new ProjectDataToFontSizeConverter());
            convertersCache.Set("booleanToBackgroundColor", new BooleanTemplatedConverter<Color>
            {
                True = (Color)Application.Current.Resources["colorMenuHeader"],
                False = Color.Default
            });
            convertersCache.Set("additionalTextToSeparator", new StringTemplatedConverter<string>
            {
                NotEmptyString = Environment.NewLine,
                EmptyString = string.Empty
            });

            var tablet = XamarinExtensions.IsTablet();
            HorizontalPadding = tablet ? 12 : 0;
            FontSize = tablet ? Device.GetNamedSize(NamedSize.Default, typeof(Label)) : 12;
        }

        /// <summary>
        /// Each accessor looks up its converter by the key used in the static constructor, so a key
        /// renamed in only one place no longer finds its converter.
        /// </summary>
        protected static IValueConverter ProjectDataToFontAttributes => convertersCache.Get<IValueConverter>("projectDataToFontAttributes");
        protected static IValueConverter ProjectDataToColor => convertersCache.Get<IValueConverter>("projectDataToColor");
        protected static IValueConverter ProjectDataToDiffColor => convertersCache.Get<IValueConverter>("projectDataToDiffColor");
        protected static IValueConverter ProjectDataToFontSize => convertersCache.Get<IValueConverter>("projectDataToFontSize");
        protected static IValueConverter BooleanToBackgroundColor => convertersCache.Get<IValueConverter>("booleanToBackgroundColor");
        protected static IValueConverter AdditionalTextToSeparator => convertersCache.Get<IValueConverter>("additionalTextToSeparator");

        protected BoxView BackgroundSelectionView { get; private set; }
        protected Label HposLabel { get; private set; }
        protected Label UposLabel { get; private set; }
        protected Label MeLabel { get; private set; }
        protected Label SollLabel { get; private set; }
        protected Label IstLabel { get; private set; }
        protected Label DiffLabel { get; private set; }
        protected Label ImagesIndicatorLabel { get; private set; }
        protected BoxView EditSelectionView { get; private set; }

        private TapGestureRecognizer EditSelectionTap { get; set; }

        /// <summary>
        /// Every control exists once this base constructor returns, so subclass constructors can
        /// already lay them out.
        /// </summary>
        protected ProjectDataListItemViewBase()
        {
            InitBaseProperties();
        }

        private void InitBaseProperties()
        {
            BackgroundSelectionView = new BoxView
            {
                HeightRequest = CellHeight
            };

            HposLabel = new Label
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = FontSize
            };

            UposLabel = new Label
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = FontSize
            };

            MeLabel = new Label
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = FontSize
            };

            SollLabel = new Label
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.End,
                FontSize = FontSize
            };

            IstLabel = new Label
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.End,
                FontSize = FontSize
            };

            DiffLabel = new Label
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.End,
                FontSize = FontSize
            };

            // The indicator keeps its fixed size of 12 and inactive color, because
            // OnBindingContextChanged only toggles its IsVisible.
            ImagesIndicatorLabel = new Label
            {
                Text = "\uf030",
                FontSize = 12,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = (Color)Application.Current.Resources["colorBackgroundFontInactiver"],
                FontFamily = (OnPlatform<string>)Application.Current.Resources["fontAwesome5"]
            };

            EditSelectionView = new BoxView
            {
                HeightRequest = CellHeight
            };

            SelectableEffect.SetColor(EditSelectionView, (Color)Application.Current.Resources["colorRipple"]);
            EditSelectionView.Effects.Add(new TransparentSelectableEffect());

            // Created once and kept. Its Command and CommandParameter are swapped on each binding
            // change instead of adding a recognizer per item.
            EditSelectionTap = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1
            };

            EditSelectionView.GestureRecognizers.Add(EditSelectionTap);
        }

        /// <summary>
        /// Sets only the grid attached properties that are passed, so omitted ones keep Grid's
        /// defaults of row or column 0 and span 1. For example, AddToGrid(label, column: 2,
        /// columnSpan: 3) places the label in row 0 across columns 2 to 4.
        /// </summary>
        protected void AddToGrid(View view, int? row = null, int? column = null, int? rowSpan = null, int? columnSpan = null)
        {
            if (row != null)
            {
                SetRow(view, row.Value);
            }

            if (rowSpan != null)
            {
                SetRowSpan(view, rowSpan.Value);
            }

            if (column != null)
            {
                SetColumn(view, column.Value);
            }

            if (columnSpan != null)
            {
                SetColumnSpan(view, columnSpan.Value);
            }

            Children.Add(view);
        }

        /// <summary>
        /// Returns a new BoxView on each call, since one view cannot sit in two places in the grid.
        /// </summary>
        protected View CreateVerticalSeparator()
        {
            return new BoxView
            {
                HeightRequest = CellHeight,
                Color = (Color)Application.Current.Resources["colorMenuHeader"]
            };
        }

        /// <summary>
        /// Detaching first matters for recycled cells. Without it, the view would keep reacting to
        /// the previous item's PropertyChanged and overwrite the new item's values.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            if (ViewModel != null)
            {
                ViewModel.PropertyChanged -= Handle_ViewModelPropertyChanged;
                ViewModel = null;
            }

            base.OnBindingContextChanged();

            if (BindingContext == null)
            {
                return;
            }

            // A context of any other type throws InvalidCastException here, after the old
            // subscription has already been removed.
            ViewModel = (ProjectDataListItemViewModelBase)BindingContext;
            ViewModel.PropertyChanged += Handle_ViewModelPropertyChanged;

            BackgroundSelectionView.Color = BooleanToBackgroundColor.SimpleConvert<Color>(ViewModel.IsSelected);

            // All six value labels share one size and one set of attributes, both computed from
            // the whole item; this overrides the FontSize set at construction.
            HposLabel.FontSize = UposLabel.FontSize = MeLabel.FontSize = SollLabel.FontSize = IstLabel.FontSize = DiffLabel.FontSize
                = ProjectDataToFontSize.SimpleConvert<double>(BindingContext);

            HposLabel.FontAttributes = UposLabel.FontAttributes = MeLabel.FontAttributes = SollLabel.FontAttributes = IstLabel.FontAttributes
                = DiffLabel.FontAttributes = ProjectDataToFontAttributes.SimpleConvert<FontAttributes>(BindingContext);

            // Five labels share ProjectDataToColor; only DiffLabel uses the converter that also
            // carries DiffNegativeColor.
            HposLabel.TextColor = UposLabel.TextColor = MeLabel.TextColor = SollLabel.TextColor = IstLabel.TextColor = ProjectDataToColor.SimpleConvert<Color>(BindingContext);
            DiffLabel.TextColor = ProjectDataToDiffColor.SimpleConvert<Color>(BindingContext);

            // Text is copied here rather than bound. Hpos, Upos and ME are not refreshed
            // afterwards, because Handle_ViewModelPropertyChanged has no cases for them.
            HposLabel.Text = ViewModel.Hpos;
            UposLabel.Text = ViewModel.Upos;
            MeLabel.Text = ViewModel.ME;
            SollLabel.Text = ViewModel.SollStr;
            IstLabel.Text = ViewModel.IstStr;
            DiffLabel.Text = ViewModel.DiffStr;

            ImagesIndicatorLabel.IsVisible = ViewModel.HasImages;

            // The item itself is passed as the command parameter, so the command receives the row
            // that was tapped.
            EditSelectionTap.Command = ViewModel.EditTapCommand;
            EditSelectionTap.CommandParameter = ViewModel;
        }

        /// <summary>
        /// Mirrors only the five listed properties. Any other name, including a null PropertyName,
        /// matches no case and changes nothing, so overrides that add cases should still call base.
        /// </summary>
        protected virtual void Handle_ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(ProjectDataListItemViewModelBase.IsSelected):
                    BackgroundSelectionView.Color = BooleanToBackgroundColor.SimpleConvert<Color>(ViewModel.IsSelected);
                    break;
                case nameof(ProjectDataListItemViewModelBase.SollStr):
                    SollLabel.Text = ViewModel.SollStr;
                    break;
                case nameof(ProjectDataListItemViewModelBase.IstStr):
                    IstLabel.Text = ViewModel.IstStr;
                    break;
                case nameof(ProjectDataListItemViewModelBase.DiffStr):
                    DiffLabel.Text = ViewModel.DiffStr;
                    // The color is re-derived along with the text, because the diff converter
                    // receives the whole item, whose diff has just changed.
                    DiffLabel.TextColor = ProjectDataToDiffColor.SimpleConvert<Color>(BindingContext);
                    break;
                case nameof(ProjectDataListItemViewModelBase.HasImages):
                    ImagesIndicatorLabel.IsVisible = ViewModel.HasImages;
                    break;
            }
        }
    }
}
