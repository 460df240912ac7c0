using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;
using FormsView = Xamarin.Forms.View;

namespace Seldenor.FormsKit.Android
{
    /// <summary>
    /// RecyclerView adapter whose items are Forms cells: each item view hosts the renderer of a
    /// ViewCell made from the element's ItemTemplate, rebound to the item it shows. The element is
    /// any Forms view with the bindable properties ItemTemplate (a DataTemplate of ViewCell) and
    /// ItemHeight (in Forms units); they are found by name, as XAML finds them. A collection that
    /// reports its changes (ObservableCollection) is followed.
    /// </summary>
    public class FormsRecyclerViewAdapter : RecyclerView.Adapter
    {
        private readonly RecyclerView _recyclerView;
        private readonly FormsView _element;
        private ICollection _items;
        private AView _selectedView;

        public FormsRecyclerViewAdapter(ICollection items, RecyclerView recyclerView, FormsView element)
        {
            _recyclerView = recyclerView;
            _element = element;
            Items = items;
        }

        /// <summary>
        /// Whether a tapped item is marked selected (the previously selected one is unmarked).
        /// </summary>
        public bool SelectionEnabled { get; set; }

        /// <summary>
        /// The items shown; setting them redraws the list.
        /// </summary>
        public ICollection Items
        {
            get => _items;
            set
            {
                if (_items is INotifyCollectionChanged oldItems)
                    oldItems.CollectionChanged -= Handle_ItemsCollectionChanged;

                _items = value;

                if (_items is INotifyCollectionChanged newItems)
                    newItems.CollectionChanged += Handle_ItemsCollectionChanged;

                _selectedView = null;
                NotifyDataSetChanged();
            }
        }

        public override int ItemCount => _items?.Count ?? 0;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var template = GetElementValue<DataTemplate>("ItemTemplate");
            var cell = (ViewCell)template.CreateContent();
            // The cell belongs to the element, so it inherits its resources and styles.
            cell.Parent = _element;

            var container = new FormsCellContainer(parent.Context, cell, GetElementValue<double>("ItemHeight"));
            container.Click += Handle_ItemClick;
            return new CellViewHolder(container);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var container = (FormsCellContainer)holder.ItemView;
            container.Update(ItemAt(position));
            container.Clickable = SelectionEnabled;
            container.Selected = container == _selectedView;
        }

        private object ItemAt(int position)
        {
            return _items is IList list ? list[position] : _items.Cast<object>().ElementAt(position);
        }

        private T GetElementValue<T>(string propertyName)
        {
            var field = _element.GetType().GetField(propertyName + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            return field?.GetValue(null) is BindableProperty property ? (T)_element.GetValue(property) : default(T);
        }

        private void Handle_ItemClick(object sender, System.EventArgs e)
        {
            if (!SelectionEnabled)
                return;

            if (_selectedView != null)
                _selectedView.Selected = false;

            _selectedView = (AView)sender;
            _selectedView.Selected = true;
        }

        private void Handle_ItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add when e.NewStartingIndex >= 0:
                    NotifyItemRangeInserted(e.NewStartingIndex, e.NewItems.Count);
                    break;

                case NotifyCollectionChangedAction.Remove when e.OldStartingIndex >= 0:
                    NotifyItemRangeRemoved(e.OldStartingIndex, e.OldItems.Count);
                    break;

                default:
                    NotifyDataSetChanged();
                    break;
            }
        }

        private class CellViewHolder : RecyclerView.ViewHolder
        {
            public CellViewHolder(AView itemView) : base(itemView)
            {
            }
        }

        /// <summary>
        /// Hosts the renderer of a Forms ViewCell; the cell is laid out over the container, which
        /// is as wide as the layout manager makes it and ItemHeight high.
        /// </summary>
        private class FormsCellContainer : ViewGroup
        {
            private readonly ViewCell _cell;
            private readonly IVisualElementRenderer _renderer;
            private readonly double _itemHeight;

            public FormsCellContainer(Context context, ViewCell cell, double itemHeight) : base(context)
            {
                _cell = cell;
                _itemHeight = itemHeight;

                _renderer = Platform.CreateRendererWithContext(cell.View, context);
                Platform.SetRenderer(cell.View, _renderer);
                AddView(_renderer.View);
            }

            public void Update(object bindingContext)
            {
                _cell.BindingContext = bindingContext;
                RequestLayout();
            }

            protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
            {
                var width = MeasureSpec.GetSize(widthMeasureSpec);
                var height = (int)Context.ToPixels(_itemHeight);
                SetMeasuredDimension(width, height);
            }

            protected override void OnLayout(bool changed, int l, int t, int r, int b)
            {
                var width = Context.FromPixels(r - l);
                var height = Context.FromPixels(b - t);
                Xamarin.Forms.Layout.LayoutChildIntoBoundingRegion(_cell.View, new Rectangle(0, 0, width, height));
                _renderer.UpdateLayout();
            }
        }
    }
}
