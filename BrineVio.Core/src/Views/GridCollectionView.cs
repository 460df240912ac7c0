/*
 * Declares the settings of a grid view as bindable properties. Each property is registered once as
 * a static BindableProperty with a type and a default, and a typed CLR property of the same name
 * reads and writes it through GetValue and SetValue. Bindings and direct assignments therefore
 * share one value store and raise the same change notifications. Out of the box, items are 100 by
 * 100 with no spacing or padding and a vertical orientation, and selection, pull-to-refresh and
 * refreshing are all off.
 */
using System.Collections;
using System.Windows.Input;
using Xamarin.Forms;

namespace BrineVio.Core.Views
{
    /// <summary>
    /// Grid of equally sized items. The element only holds the settings; the platform renderer
    /// lays the items out in as many columns as ItemWidth allows and builds each item from
    /// ItemTemplate, whose content is a ViewCell.
    /// </summary>
    public class GridCollectionView : View
    {
        #region Properties

        /// <summary>
        /// The items. The renderer hands them to its adapter as an ICollection, so a list or an
        /// observable collection is expected.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource),
            typeof(IEnumerable),
            typeof(GridCollectionView),
            default(IEnumerable));

        /// <summary>
        /// Null until set.
        /// </summary>
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate),
            typeof(DataTemplate),
            typeof(GridCollectionView),
            default(DataTemplate));

        /// <summary>
        /// Width an item needs; the column count is the view width divided by it, at least 1.
        /// </summary>
        public static readonly BindableProperty ItemWidthProperty = BindableProperty.Create(nameof(ItemWidth),
            typeof(double),
            typeof(GridCollectionView),
            100d);

        /// <summary>
        /// The d suffix keeps the default a double, matching the declared type that the cast in
        /// ItemHeight expects. With ItemWidth also at 100, items stay square until either value is
        /// changed.
        /// </summary>
        public static readonly BindableProperty ItemHeightProperty = BindableProperty.Create(nameof(ItemHeight),
            typeof(double),
            typeof(GridCollectionView),
            100d);

        /// <summary>
        /// Zero by default, so rows touch each other.
        /// </summary>
        public static readonly BindableProperty RowSpacingProperty = BindableProperty.Create(nameof(RowSpacing),
            typeof(double),
            typeof(GridCollectionView),
            0d);

        /// <summary>
        /// Zero by default, so columns touch each other.
        /// </summary>
        public static readonly BindableProperty ColumnSpacingProperty = BindableProperty.Create(nameof(ColumnSpacing),
            typeof(double),
            typeof(GridCollectionView),
            0d);

        /// <summary>
        /// The default Thickness is zero on all four sides.
        /// </summary>
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding),
            typeof(Thickness),
            typeof(GridCollectionView),
            default(Thickness));

        /// <summary>
        /// Vertical unless set otherwise.
        /// </summary>
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation),
            typeof(StackOrientation),
            typeof(GridCollectionView),
            StackOrientation.Vertical);

        public static readonly BindableProperty SelectionEnabledProperty = BindableProperty.Create(nameof(SelectionEnabled),
            typeof(bool),
            typeof(GridCollectionView),
            false);

        /// <summary>
        /// Off by default. RefreshCommand and IsRefreshing carry the refresh action and its state.
        /// </summary>
        public static readonly BindableProperty IsPullToRefreshEnabledProperty = BindableProperty.Create(nameof(IsPullToRefreshEnabled),
            typeof(bool),
            typeof(GridCollectionView),
            false);

        public static readonly BindableProperty IsRefreshingProperty = BindableProperty.Create(nameof(IsRefreshing),
            typeof(bool),
            typeof(GridCollectionView),
            false);

        /// <summary>
        /// Null until set.
        /// </summary>
        public static readonly BindableProperty RefreshCommandProperty = BindableProperty.Create(nameof(RefreshCommand),
            typeof(ICommand),
            typeof(GridCollectionView),
            default(ICommand));

        /// <summary>
        /// The untyped GetValue result is cast back to the declared type. A null value comes back
        /// as null here.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        /// <summary>
        /// The unboxing cast is safe because the property was registered with a double default, so
        /// GetValue never returns null for it.
        /// </summary>
        public double ItemWidth
        {
            get { return (double)GetValue(ItemWidthProperty); }
            set { SetValue(ItemWidthProperty, value); }
        }

        public double ItemHeight
        {
            get { return (double)GetValue(ItemHeightProperty); }
            set { SetValue(ItemHeightProperty, value); }
        }

        public double RowSpacing
        {
            get { return (double)GetValue(RowSpacingProperty); }
            set { SetValue(RowSpacingProperty, value); }
        }

        public double ColumnSpacing
        {
            get { return (double)GetValue(ColumnSpacingProperty); }
            set { SetValue(ColumnSpacingProperty, value); }
        }

        public Thickness Padding
        {
            get { return (Thickness)GetValue(PaddingProperty); }
            set { SetValue(PaddingProperty, value); }
        }

        public StackOrientation Orientation
        {
            get { return (StackOrientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        /// <summary>
        /// Off by default, like both refresh flags.
        /// </summary>
        public bool SelectionEnabled
        {
            get { return (bool)GetValue(SelectionEnabledProperty); }
            set { SetValue(SelectionEnabledProperty, value); }
        }

        public bool IsPullToRefreshEnabled
        {
            get { return (bool)GetValue(IsPullToRefreshEnabledProperty); }
            set { SetValue(IsPullToRefreshEnabledProperty, value); }
        }

        public bool IsRefreshing
        {
            get { return (bool)GetValue(IsRefreshingProperty); }
            set { SetValue(IsRefreshingProperty, value); }
        }

        public ICommand RefreshCommand
        {
            get { return (ICommand)GetValue(RefreshCommandProperty); }
            set { SetValue(RefreshCommandProperty, value); }
        }

        #endregion
    }
}
