/*
 * Shows a vertical wheel-style picker. ItemsSource is copied into a list of display items with an
 * entry whose Value is "0" added at each end, and that list fills a bindable StackLayout inside a
 * ScrollView. After the user stops scrolling for 100 ms, the item covering most of the middle
 * third of the scroll view becomes CurrentlySelectedItem, and the list snaps to it. Setting
 * SelectedItem scrolls to the matching item, but only after a task completion source signals that
 * the list has been built.
 */
namespace Loyalty.Mobile.Views {
    using System;
    using System.Linq;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using System.Threading.Tasks;
    
    
    [Xamarin.Forms.Xaml.XamlCompilationAttribute(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class ModernPicker : DisposableView {
        
        public static void ItemsSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is ModernPicker view)) return;

            // A previous list is cleared and the completion source is replaced, so SelectedItem
            // changes that arrive in between wait for the new items instead of using the old ones.
            if (oldValue is System.Collections.IEnumerable)
            {
                view._collection.Clear();
                view.CollectionContainer.ClearValue(BindableLayout.ItemsSourceProperty);

                view._collectionInitTaskCompletionSource = new TaskCompletionSource<bool>();
            }

            // A non-enumerable or null new source leaves the picker empty. After a reset,
            // SelectedItem changes then keep waiting until a new source is set.
            if (!(newValue is System.Collections.IEnumerable newEnumerable)) return;

            var enumerator = newEnumerable.GetEnumerator();
            // The entries at both ends carry no Object. They let the first and last real items
            // scroll into the middle band, so real items start at index 1.
            view._collection.Add(new DisplayItemViewModel { Value = "0" });
            while (enumerator.MoveNext())
            {
                // Each label is read by reflection from the property named by Path on the item, so
                // Path has to be set before ItemsSource.
                view._collection.Add(new DisplayItemViewModel
                {
                    Value = enumerator.Current.GetType().GetProperty(view.Path).GetValue(enumerator.Current) as string,
                    Object = enumerator.Current
                });
            }
            view._collection.Add(new DisplayItemViewModel { Value = "0" });

            view.CollectionContainer.SetValue(BindableLayout.ItemsSourceProperty, view._collection);
            
            // Completion is signalled only after the layout has its items, so scrolls that await
            // it find child views to measure.
            view._collectionInitTaskCompletionSource.TrySetResult(true);
            // Index 1 is the first real item. With an empty source it is the trailing end entry,
            // so CurrentlySelectedItem becomes null.
            view.SetValue(CurrentlySelectedItemProperty, view._collection.ElementAt(1).Object);
        }
        
        public System.Collections.IEnumerable ItemsSource
        {
            get
            {
                return ((System.Collections.IEnumerable)(GetValue(ItemsSourceProperty)));
            }
            set
            {
                SetValue(ItemsSourceProperty, value);
            }
        }
        
        public string Path
        {
            get
            {
                return ((string)(GetValue(PathProperty)));
            }
            set
            {
                SetValue(PathProperty, value);
            }
        }
        
        public Xamarin.Forms.Color MainColor
        {
            get
            {
                return ((Xamarin.Forms.Color)(GetValue(MainColorProperty)));
            }
            private set
            {
                SetValue(MainColorProperty, value);
            }
        }

        public static async void SelectedItemPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is ModernPicker view)) return;

            await view._collectionInitTaskCompletionSource.Task;
            var index = 1;
            if (newValue != null)
            {
                // An item missing from the list keeps the first one in the middle.
                index = Math.Max(1, view._collection.FindIndex(x => Equals(x.Object, newValue)));
            }

            // A duration of 0 is passed here, unlike the 300 ms snap that follows a user scroll.
            await view.ScrollToAsync(view.CollectionScrollView, view.CollectionContainer, index, 0).ConfigureAwait(false);
        }
        
        public object SelectedItem
        {
            get
            {
                return GetValue(SelectedItemProperty);
            }
            set
            {
                SetValue(SelectedItemProperty, value);
            }
        }
        
        public object CurrentlySelectedItem
        {
            get
            {
                return GetValue(CurrentlySelectedItemProperty);
            }
            set
            {
                SetValue(CurrentlySelectedItemProperty, value);
            }
        }
        
        /// <summary>
        /// Starts uncompleted and is completed by ItemsSourcePropertyChanged.
        /// SelectedItemPropertyChanged awaits it before scrolling.
        /// </summary>
        private TaskCompletionSource<bool> _collectionInitTaskCompletionSource = new TaskCompletionSource<bool>();
        
        /// <summary>
        /// Replaced on every Scrolled event. Cancelling the previous source aborts its pending 100
        /// ms wait, which debounces the snap.
        /// </summary>
        private System.Threading.CancellationTokenSource _scrollingTokenSource = new System.Threading.CancellationTokenSource();
        
        private uint _defaultAnimationLength = 300;
        
        private uint _initAnimationLength = 1000;
        
        private readonly System.Collections.Generic.List<DisplayItemViewModel> _collection = new System.Collections.Generic.List<DisplayItemViewModel>();
        
        /// <summary>
        /// Cleared while a snap runs, so the Scrolled events raised by the snap animation itself do
        /// not start another snap.
        /// </summary>
        private bool _isScrollable = true;
        
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", typeof(System.Collections.IEnumerable), typeof(ModernPicker), default(object), BindingMode.OneWay, default(global::Xamarin.Forms.BindableProperty.ValidateValueDelegate), propertyChanged: ItemsSourcePropertyChanged);
        
        public static readonly BindableProperty PathProperty = BindableProperty.Create("Path", typeof(string), typeof(ModernPicker), default(object), BindingMode.OneWay, default(global::Xamarin.Forms.BindableProperty.ValidateValueDelegate));
        
        public static readonly BindableProperty MainColorProperty = BindableProperty.Create("MainColor", typeof(Xamarin.Forms.Color), typeof(ModernPicker), Xamarin.Forms.Color.White, BindingMode.OneWay, default(global::Xamarin.Forms.BindableProperty.ValidateValueDelegate));
        
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create("SelectedItem", typeof(object), typeof(ModernPicker), default(object), BindingMode.OneWay, default(global::Xamarin.Forms.BindableProperty.ValidateValueDelegate), propertyChanged: SelectedItemPropertyChanged);
        
        public static readonly BindableProperty CurrentlySelectedItemProperty = BindableProperty.Create("CurrentlySelectedItem", typeof(object), typeof(ModernPicker), default(object), BindingMode.OneWay, default(global::Xamarin.Forms.BindableProperty.ValidateValueDelegate));
        
        public ModernPicker() {
            this.InitializeComponent();
            CollectionScrollView.Scrolled += CollectionScrollView_Scrolled;
        }
        
        private async void CollectionScrollView_Scrolled(object sender, ScrolledEventArgs e)
        {
            if (!_isScrollable) return;

            _scrollingTokenSource.Cancel();
            _scrollingTokenSource = new System.Threading.CancellationTokenSource();

            try
            {
                await Task.Delay(100, _scrollingTokenSource.Token);
            }
            catch (TaskCanceledException)
            {
                return;
            }

            _isScrollable = false;

            // A result of -1 means no item overlaps the middle band, and then nothing is selected
            // or scrolled.
            var index = GetSelectedIndex(CollectionScrollView, CollectionContainer);
            if (_collection.Any() && index >= 0)
            {
                    CurrentlySelectedItem = _collection.ElementAt(index).Object;
                    await ScrollToAsync(CollectionScrollView, CollectionContainer, index, _defaultAnimationLength);
            }
            _isScrollable = true;
        }
        
        private async Task ScrollToAsync(ScrollView scrollView, StackLayout stackLayout, int index, uint length)
        {
            var scrollanimationEndTaskSource = new TaskCompletionSource<bool>();
            var destinationPoint = scrollView.GetScrollPositionForElement(stackLayout.Children.ElementAt(index), ScrollToPosition.Start);
            // The animation moves ScrollY from its current value to the item's top minus a third
            // of the viewport height. This lines the item up with the start of the middle band
            // that GetSelectedIndex measures. For example, in a view 300 high, an item starting at
            // Y 500 scrolls to 400, which puts the band at 500 to 600. The completion callback
            // ends the awaited task.
            new Animation(d => scrollView.ScrollToAsync(destinationPoint.X, d, false), scrollView.ScrollY, destinationPoint.Y - scrollView.Height / 3).Commit(scrollView, "scrollAnimation", 16, length, Easing.CubicInOut, (d, b) => scrollanimationEndTaskSource.TrySetResult(true));
            await scrollanimationEndTaskSource.Task.ConfigureAwait(false);
        }

        private int GetSelectedIndex(ScrollView scrollView, StackLayout stackLayout)
        {
            (int, Rectangle) mostCoveredItemDetails = (-1, Rectangle.Zero);
            
            // The band is the middle third of the visible area, in content coordinates. A width of
            // 1 is used because only vertical overlap counts.
            var centerAreaHeight = scrollView.Height / 3;
            var centerArea = new Rectangle(0, scrollView.ScrollY + centerAreaHeight,1, centerAreaHeight);  
            
            // The loop skips the end entries. Children are laid out top to bottom, so once overlap
            // shrinks, or a child after a match has none, no later child can cover more.
            for(int i = 1; i < stackLayout.Children.Count - 1; i++) 
            {
               var visibleChild = stackLayout.Children.ElementAt(i);
               var point = scrollView.GetScrollPositionForElement(visibleChild, ScrollToPosition.Start);
               var childRectangle = new Rectangle(0, point.Y, 1, visibleChild.Height); 
               var intersect = centerArea.Intersect(childRectangle); 

               if (intersect.Height > 0)
               {
                   // A larger overlap replaces the current best. On equal overlap the earlier
                   // child stays selected and the loop continues.
                   if (mostCoveredItemDetails.Item1 < 0 || (mostCoveredItemDetails.Item1 >= 0 && mostCoveredItemDetails.Item2.Height < intersect.Height))
                   {
                       mostCoveredItemDetails = (i, intersect);
                   }
                   else if (mostCoveredItemDetails.Item1 >= 0 && mostCoveredItemDetails.Item2.Height > intersect.Height)
                   {
                       //We should break here as the most relevant intersect has already happened
                       break; 
                   }
               }
               else if (mostCoveredItemDetails.Item1 >= 0)
               {
                   break;
               }
            }
            
            return mostCoveredItemDetails.Item1;
        }
        
        /// <summary>
        /// Unsubscribing removes the scroll view's reference to this handler before base disposal
        /// runs.
        /// </summary>
        public override void Dispose()
        {
            CollectionScrollView.Scrolled -= CollectionScrollView_Scrolled;
            base.Dispose();
        }
        
        /// <summary>
        /// One picker row: Value is the text shown, and Object is the source item it stands for,
        /// null for the end entries.
        /// </summary>
        private class DisplayItemViewModel
        {
            public string Value { get; set; }
            
            public object Object { get; set; }
        }
    }
}
