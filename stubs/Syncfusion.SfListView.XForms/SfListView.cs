// Stand-in for Syncfusion's SfListView: a ScrollView holding a Grid of one view per displayed item,
// made from ItemTemplate (SelectedItemTemplate for the selected item) with the item as binding context.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    public enum SelectionMode { None, Single, Multiple }

    public enum AutoFitMode { None, Height }

    public enum ScrollState { Idle, Dragging, Programmatic }

    public class ItemAppearingEventArgs : EventArgs
    {
        public object ItemData { get; internal set; }
    }

    public class ItemSelectionChangedEventArgs : EventArgs
    {
        public IList<object> AddedItems { get; internal set; }
        public IList<object> RemovedItems { get; internal set; }
    }

    public class ScrollStateChangedEventArgs : EventArgs
    {
        public ScrollState ScrollState { get; internal set; }
    }

    public class QueryItemSizeEventArgs : EventArgs
    {
        public int ItemIndex { get; internal set; }
        public object ItemData { get; internal set; }
        public double ItemSize { get; set; }
        public bool Handled { get; set; }
    }

    /// <summary>Lays the items in SpanCount columns.</summary>
    public class GridLayout : BindableObject
    {
        int spanCount = 2;
        internal SfListView ListView;

        public int SpanCount
        {
            get { return spanCount; }
            set { spanCount = value; ListView?.Arrange(); }
        }

        public void ScrollToRowIndex(int rowIndex)
        {
            ListView?.ScrollToItem(rowIndex * Math.Max(1, spanCount));
        }
    }

    public class SfListView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(object), typeof(SfListView), null,
                propertyChanged: (b, o, n) => ((SfListView)b).OnItemsSourceChanged(o, n));

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(SfListView), null,
                propertyChanged: (b, o, n) => ((SfListView)b).RefreshView());

        readonly Grid grid = new Grid();
        readonly ScrollView scroll;
        List<View> views = new List<View>();
        DataTemplate selectedItemTemplate;
        object selectedItem;
        GridLayout layoutManager;
        Thickness itemSpacing;
        double itemSize = 40;
        AutoFitMode autoFitMode;

        public event EventHandler<ItemAppearingEventArgs> ItemAppearing;
        public event EventHandler<ItemSelectionChangedEventArgs> SelectionChanged;
        public event EventHandler<ScrollStateChangedEventArgs> ScrollStateChanged;
        public event EventHandler<QueryItemSizeEventArgs> QueryItemSize;

        public SfListView()
        {
            DataSource = new Syncfusion.DataSource.DataSource { Refresh = RefreshView };
            LayoutManager = new GridLayout { SpanCount = 1 };
            scroll = new ScrollView { Content = grid };
            Content = scroll;
        }

        public object ItemsSource
        {
            get { return GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public DataTemplate SelectedItemTemplate
        {
            get { return selectedItemTemplate; }
            set { selectedItemTemplate = value; RefreshView(); }
        }

        public Syncfusion.DataSource.DataSource DataSource { get; }

        public GridLayout LayoutManager
        {
            get { return layoutManager; }
            set
            {
                if (layoutManager != null)
                    layoutManager.ListView = null;
                layoutManager = value;
                layoutManager.ListView = this;
                Arrange();
            }
        }

        public SelectionMode SelectionMode { get; set; } = SelectionMode.Single;

        /// <summary>
        /// IsStickyHeader is only stored in this stub and changes nothing, unlike SfListView, which
        /// keeps its header fixed at the top while the items scroll under it.
        /// </summary>
        public bool IsStickyHeader { get; set; }

        public bool IsScrollBarVisible
        {
            get { return scroll.VerticalScrollBarVisibility != ScrollBarVisibility.Never; }
            set { scroll.VerticalScrollBarVisibility = value ? ScrollBarVisibility.Default : ScrollBarVisibility.Never; }
        }

        public Thickness ItemSpacing
        {
            get { return itemSpacing; }
            set { itemSpacing = value; Arrange(); }
        }

        /// <summary>Height of an item when AutoFitMode is None.</summary>
        public double ItemSize
        {
            get { return itemSize; }
            set { itemSize = value; Arrange(); }
        }

        public AutoFitMode AutoFitMode
        {
            get { return autoFitMode; }
            set { autoFitMode = value; Arrange(); }
        }

        /// <summary>
        /// Set by a tap on an item (the device sets it to the item's BindingContext). It raises
        /// SelectionChanged and shows the selected template.
        /// </summary>
        public object SelectedItem
        {
            get { return selectedItem; }
            set
            {
                if (SelectionMode == SelectionMode.None || Equals(selectedItem, value))
                    return;
                object old = selectedItem;
                selectedItem = value;
                if (selectedItemTemplate != null)
                {
                    ReplaceView(old);
                    ReplaceView(value);
                    Arrange();
                }
                SelectionChanged?.Invoke(this, new ItemSelectionChangedEventArgs
                {
                    AddedItems = value == null ? new List<object>() : new List<object> { value },
                    RemovedItems = old == null ? new List<object>() : new List<object> { old }
                });
            }
        }

        internal ScrollView ScrollView => scroll;

        /// <summary>Builds the item views again from the items, the filter and the templates.</summary>
        public void RefreshView()
        {
            var items = (ItemsSource as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>();
            if (DataSource.Filter != null)
                items = items.Where(x => DataSource.Filter(x));
            DataSource.DisplayItems = items.ToList();
            // This stub builds a view for every display item on each refresh, unlike SfListView,
            // which creates and reuses views only for the items in sight.
            views = DataSource.DisplayItems.Select(CreateView).ToList();
            Arrange();
            // This stub raises ItemAppearing for every display item right after each rebuild,
            // whether or not the item is on screen, unlike SfListView, which raises it as each
            // item scrolls into view.
            foreach (object item in DataSource.DisplayItems)
                ItemAppearing?.Invoke(this, new ItemAppearingEventArgs { ItemData = item });
        }

        void OnItemsSourceChanged(object oldValue, object newValue)
        {
            if (oldValue is INotifyCollectionChanged oldCollection)
                oldCollection.CollectionChanged -= OnCollectionChanged;
            if (newValue is INotifyCollectionChanged newCollection)
                newCollection.CollectionChanged += OnCollectionChanged;
            RefreshView();
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RefreshView();
        }

        View CreateView(object item)
        {
            DataTemplate template = selectedItemTemplate != null && item != null && Equals(item, selectedItem)
                ? selectedItemTemplate : ItemTemplate;
            if (template is DataTemplateSelector selector)
                template = selector.SelectTemplate(item, this);
            object content = template?.CreateContent();
            View view = content is ViewCell cell ? cell.View : content as View;
            if (view == null)
                view = new Label { Text = item?.ToString() };
            view.BindingContext = item;
            return view;
        }

        void ReplaceView(object item)
        {
            int index = item == null ? -1 : DataSource.DisplayItems.IndexOf(item);
            if (index >= 0 && index < views.Count)
                views[index] = CreateView(item);
        }

        internal void Arrange()
        {
            if (layoutManager == null || views == null)
                return;
            int span = Math.Max(1, layoutManager.SpanCount);
            grid.Children.Clear();
            grid.ColumnDefinitions.Clear();
            grid.RowDefinitions.Clear();
            grid.Padding = itemSpacing;
            grid.ColumnSpacing = itemSpacing.Left + itemSpacing.Right;
            grid.RowSpacing = itemSpacing.Top + itemSpacing.Bottom;
            for (int column = 0; column < span; column++)
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            for (int i = 0; i < views.Count; i++)
            {
                if (i % span == 0)
                {
                    var query = new QueryItemSizeEventArgs { ItemIndex = i, ItemData = DataSource.DisplayItems[i], ItemSize = itemSize };
                    QueryItemSize?.Invoke(this, query);
                    grid.RowDefinitions.Add(new RowDefinition
                    {
                        Height = autoFitMode == AutoFitMode.Height && !query.Handled ? GridLength.Auto : new GridLength(query.ItemSize)
                    });
                }
                Grid.SetRow(views[i], i / span);
                Grid.SetColumn(views[i], i % span);
                grid.Children.Add(views[i]);
            }
        }

        internal void ScrollToItem(int index)
        {
            if (index < 0 || index >= views.Count)
                return;
            // This stub reports only Programmatic and jumps straight to the position, with no
            // later Idle, unlike SfListView, which reports Idle once the scroll ends.
            ScrollStateChanged?.Invoke(this, new ScrollStateChangedEventArgs { ScrollState = ScrollState.Programmatic });
            double y = Math.Max(0, Math.Min(views[index].Y, scroll.ContentSize.Height - scroll.Height));
            ((IScrollViewController)scroll).SetScrolledPosition(0, y);
        }
    }
}

namespace Syncfusion.ListView.XForms.Control.Helpers
{
    public static class ListViewHelper
    {
        public static ScrollView GetScrollView(this SfListView listView)
        {
            return listView.ScrollView;
        }
    }
}

namespace Syncfusion.DataSource
{
    /// <summary>The items the list shows: ItemsSource filtered by Filter.</summary>
    public class DataSource
    {
        internal Action Refresh;

        public Predicate<object> Filter { get; set; }

        public IList<object> DisplayItems { get; internal set; } = new List<object>();

        public void RefreshFilter()
        {
            Refresh?.Invoke();
        }
    }
}
