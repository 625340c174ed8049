/*
 * Rebuilds its whole grid whenever Items, ItemTemplate or the collection's contents change: Build
 * clears the grid, adds ColumnCount star columns, places one view per item row by row and then
 * reapplies selection. Selection lives only in SelectedItem; a change to it, a rebuild or a tap
 * restyles every child by comparing its BindingContext with SelectedItem by reference. Subclasses
 * can change ColumnCount and the per-view ApplySelection. Dispose unhooks the collection handler
 * and the tap recognizers.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using Loyalty.Mobile.ViewModels.Args;
using Xamarin.Forms;

namespace Loyalty.Mobile.Views
{
    /// <summary>
    /// A bar of items, each drawn by ItemTemplate with the item as its BindingContext, in equal
    /// columns. A tap selects the item and raises ItemTapped; the view of the selected item is put
    /// in the "Selected" visual state, the others in "Normal".
    /// </summary>
    public class CustomToolbar : DisposableView
    {
        /// <summary>
        /// Swapping the collection resubscribes to its change notifications and rebuilds the grid.
        /// </summary>
        public static readonly BindableProperty ItemsProperty = BindableProperty.Create(
            nameof(Items), typeof(IEnumerable), typeof(CustomToolbar), null, propertyChanged: ItemsPropertyChanged);
        /// <summary>
        /// A new template rebuilds every item view.
        /// </summary>
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(
            nameof(ItemTemplate), typeof(DataTemplate), typeof(CustomToolbar), null,
            propertyChanged: (bindable, oldValue, newValue) => ((CustomToolbar)bindable).Build());
        /// <summary>
        /// Changing the selection only restyles the existing views; it does not rebuild them.
        /// </summary>
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(
            nameof(SelectedItem), typeof(object), typeof(CustomToolbar), null,
            propertyChanged: (bindable, oldValue, newValue) => ((CustomToolbar)bindable).ApplySelection());
        /// <summary>
        /// One value sets both the column and the row spacing of the grid.
        /// </summary>
        public static readonly BindableProperty SpacingProperty = BindableProperty.Create(
            nameof(Spacing), typeof(double), typeof(CustomToolbar), 0d,
            propertyChanged: (bindable, oldValue, newValue) =>
                ((CustomToolbar)bindable).ItemsGrid.ColumnSpacing = ((CustomToolbar)bindable).ItemsGrid.RowSpacing = (double)newValue);

        /// <summary>
        /// Created once and set as Content in the constructor; Build only replaces its children and
        /// columns.
        /// </summary>
        protected readonly Grid ItemsGrid = new Grid { ColumnSpacing = 0, RowSpacing = 0 };

        /// <summary>
        /// Raised only from taps, after SelectedItem is set; setting SelectedItem in code does not
        /// raise it.
        /// </summary>
        public event EventHandler<TappedToolbarItemEventArgs> ItemTapped;

        public IEnumerable Items { get => (IEnumerable)GetValue(ItemsProperty); set => SetValue(ItemsProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public double Spacing { get => (double)GetValue(SpacingProperty); set => SetValue(SpacingProperty, value); }

        public CustomToolbar()
        {
            Content = ItemsGrid;
        }

        /// <summary>
        /// How many items go in one row.
        /// </summary>
        protected virtual int ColumnCount(int itemCount) => Math.Max(itemCount, 1);

        /// <summary>
        /// Default styling of one view; GoToState has no visible effect unless the view defines
        /// Selected and Normal states.
        /// </summary>
        protected virtual void ApplySelection(View view, bool isSelected)
        {
            VisualStateManager.GoToState(view, isSelected ? "Selected" : "Normal");
        }

        /// <summary>
        /// Unhooks the old collection before hooking the new one, so only the current collection
        /// triggers rebuilds; any change, even a single add, rebuilds everything.
        /// </summary>
        private static void ItemsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var toolbar = (CustomToolbar)bindable;
            if (oldValue is INotifyCollectionChanged oldCollection)
                oldCollection.CollectionChanged -= toolbar.Items_CollectionChanged;
            if (newValue is INotifyCollectionChanged newCollection)
                newCollection.CollectionChanged += toolbar.Items_CollectionChanged;
            toolbar.Build();
        }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Build();

        private void Build()
        {
            ItemsGrid.Children.Clear();
            ItemsGrid.ColumnDefinitions.Clear();

            // A snapshot list lets the index arithmetic below work for any IEnumerable; null Items
            // leaves the grid empty.
            var items = Items?.Cast<object>().ToList();
            if (items == null)
                return;

            // ColumnCount must return at least 1 when there are items, since positions divide by
            // it; by default 4 items give 4 columns in one row, and 0 items give one column.
            var columns = ColumnCount(items.Count);
            for (var i = 0; i < columns; i++)
                ItemsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            for (var i = 0; i < items.Count; i++)
            {
                var item = items[i];
                // A fresh view per item; without a template, or when the template's content is not
                // a View, the item's text is shown in a Label.
                var view = ItemTemplate?.CreateContent() as View ?? new Label { Text = item?.ToString() };
                view.BindingContext = item;
                // The item variable is declared inside the loop, so each recognizer keeps its own
                // item.
                view.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => OnItemTapped(item)) });
                // Fills rows left to right: with 2 columns, items 0 to 4 go to (0,0), (1,0),
                // (0,1), (1,1), (0,2).
                ItemsGrid.Children.Add(view, i % columns, i / columns);
            }

            // New views start without a selection state, so the current selection is applied to
            // them.
            ApplySelection();
        }

        private void OnItemTapped(object item)
        {
            // Setting SelectedItem first restyles the views before handlers run; tapping the
            // already selected item changes no value but still raises ItemTapped.
            SelectedItem = item;
            ItemTapped?.Invoke(this, new TappedToolbarItemEventArgs { TappedToolbarItem = item });
        }

        /// <summary>
        /// Compares by reference, since both sides are object: a boxed value type never matches,
        /// and a null context is never selected.
        /// </summary>
        private void ApplySelection()
        {
            foreach (var view in ItemsGrid.Children)
                ApplySelection(view, view.BindingContext != null && view.BindingContext == SelectedItem);
        }

        /// <summary>
        /// Unhooks the collection handler and the children's tap recognizers, then drops the Items
        /// and ItemTemplate bindings before the base cleanup.
        /// </summary>
        public override void Dispose()
        {
            if (Items is INotifyCollectionChanged collection)
                collection.CollectionChanged -= Items_CollectionChanged;
            foreach (var view in ItemsGrid.Children)
                view.GestureRecognizers.Clear();
            RemoveBinding(ItemsProperty);
            RemoveBinding(ItemTemplateProperty);

            base.Dispose();
        }
    }
}
