/*
 * Drives a purchase-history screen that keeps a horizontal month strip and a scrollable content
 * collection pointing at the same month, and writes that month into SelectedMonth. Tapping a month
 * scrolls the content to that item and then centres the strip on it. Scrolling the content by hand
 * takes the centred item, updates SelectedMonth and moves the strip to match. One-shot
 * TaskCompletionSource gates hold every scroll call until the month layout or the content
 * collection has first been sized. Bindable-property callbacks fade a toned backdrop and slide the
 * date-range panel, and Dispose unhooks bindings, handlers and triggers and disposes the child
 * views.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.ViewModels.BuysHistoryViewModels;
using Loyalty.Mobile.ViewModels.Extensions;
using Loyalty.Mobile.Views.Enums;
using Loyalty.Mobile.Views.Extensions;
using Loyalty.Mobile.Views.CustomViews;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TaskExtensions = Loyalty.Mobile.ViewModels.Extensions.TaskExtensions;

namespace Loyalty.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BuysHistoryView : DisposableView
    {
        /// <summary>
        /// Index of the content item last found at the centre during a manual scroll. It starts at
        /// -1 (none yet) and is used both to skip repeated Scrolled events and as the snap target
        /// after touch-up.
        /// </summary>
        private int _monthContentlastAppliedIndex = -1;
        /// <summary>
        /// Last index passed to SelectMonthFilterToAsync, which returns early when asked for the
        /// same index again. The initial -1 lets the first call through.
        /// </summary>
        private int _monthFilterlastAppliedIndex = -1;
        /// <summary>
        /// Set together with _isMonthTapped when a month is tapped. Until the content reports this
        /// index at its centre, Scrolled events are ignored, so the items passed on the way cannot
        /// pull the strip back.
        /// </summary>
        private int _monthRequestedIndex = -1;
        private bool _isMonthTapped;
        /// <summary>
        /// Completed the first time BuysHistory gets a non-null value; later assignments leave it
        /// alone because TrySetResult only succeeds once.
        /// </summary>
        private TaskCompletionSource<bool> _isBuysHistoryInitializedTaskSource = new TaskCompletionSource<bool>();
        /// <summary>
        /// Opened by the first SizeChanged of MonthStackLayout. Child Bounds are read only after
        /// this, so centring never works from unmeasured positions.
        /// </summary>
        private TaskCompletionSource<bool> _isMonthFilterLayoutAppearedTaskSource = new TaskCompletionSource<bool>();
        /// <summary>
        /// Opened by the first SizeChanged of the content collection. ScrollTo waits on it so it
        /// never runs before the list has a size.
        /// </summary>
        private TaskCompletionSource<bool> _isContentCollectionViewAppearedTaskSource = new TaskCompletionSource<bool>();
        /// <summary>
        /// Debounce for snapping after touch-up. A fresh source is made on each touch-up; a later
        /// scroll or touch-up resolves it false, and 50 ms with neither resolves it true.
        /// </summary>
        private TaskCompletionSource<bool> _scrollEndsTaskSource;
        /// <summary>
        /// These views are not assigned by the constructor. They must hold views before the
        /// visibility callbacks, the date-chooser handlers or Dispose use them.
        /// </summary>
        private View _dateRangeCollectionView;
        private View _dateRangeView;
        private View _dateChooserView;
        private MotionActionGrid _tonedBackgroundGrid;

        private static void BuysHistoryPropertyChanged(
            BindableObject bindable,
            object oldValue,
            object newValue)
        {
            // A null value is ignored, so clearing the list never opens the gate.
            if (!(bindable is BuysHistoryView view) || newValue == null) return;

            view._isBuysHistoryInitializedTaskSource.TrySetResult(true);
        }
        public IEnumerable<BuysHistoryItemViewModel> BuysHistory
        {
            get => (IEnumerable<BuysHistoryItemViewModel>) GetValue(BuysHistoryProperty);
            set => SetValue(BuysHistoryProperty, value);
        }
        
        public DateTime? SelectedMonth
        {
            get => (DateTime?) GetValue(SelectedMonthProperty);
            set => SetValue(SelectedMonthProperty, value);
        }
        
        public Color DynamicTonnedBackgroundColor
        {
            get => (Color) GetValue(DynamicTonnedBackgroundColorProperty);
            set => SetValue(DynamicTonnedBackgroundColorProperty, value);
        }
        
        private static void IsDateRangeVisiblePropertyChanged(
            BindableObject bindable,
            object oldValue,
            object newValue)
        {
            // Showing the range makes the backdrop visible and then fades its opacity from 0 to
            // 0.5 over 250. Hiding fades it from 0.5 to 0 and sets IsVisible false only in the
            // completion callback, so the fade stays on screen.
            if (!(bindable is BuysHistoryView view) || !(newValue is bool visibility)) return;

            if (visibility)
            {
                view._tonedBackgroundGrid.IsVisible = true;
                view._tonedBackgroundGrid.ShiftOpacityTo(0, 0.5, 1, opacity => view._tonedBackgroundGrid.Opacity = opacity,
                    250);
            }
            else
            {
                view._tonedBackgroundGrid.ShiftOpacityTo(0.5, 0, 1, opacity => view._tonedBackgroundGrid.Opacity = opacity,
                    250, null,
                    () => view._tonedBackgroundGrid.IsVisible = false);
                // If the chooser is open when the range closes, the flag is raised before the
                // chooser is set false. Its callback then returns without making the range panel
                // visible and sliding it back in, because the whole range is closing anyway.
                if (view.IsDateChooserVisible)
                {
                    view._isDateChooserVisibleChangedImplicitly = true;
                    view.SetValue(IsDateChooserVisibleProperty, false);
                }
            }
        }
        public bool IsDateRangeVisible
        {
            get => (bool) GetValue(IsDateRangeVisibleProperty);
            set => SetValue(IsDateRangeVisibleProperty, value);
        }
        
        private bool _isDateChooserVisibleChangedImplicitly;
        private static void IsDateChooserVisiblePropertyChanged(
            BindableObject bindable,
            object oldValue,
            object newValue)
        {
            if (!(bindable is BuysHistoryView view) || !(newValue is bool visibility)) return;

            // Sign for the slide direction: 1 when _dateRangeView is not a FlyoutView or snaps
            // Down, -1 otherwise.
            var top = 1;
            if (view._dateRangeView is FlyoutView flyoutView)
            {
                top = flyoutView.SnapType.Equals(SnapType.Down) ? 1 : -1;
            }
            
            if (visibility)
            {
                // The chooser is measured at the view's width with unbounded height to get its
                // natural height. For example, with a range height of 400, a request height of 300
                // and top 1, the range panel slides from its current TranslationY to 100 and is
                // then hidden.
                var requestSize = view._dateChooserView.Measure(view.Width, double.PositiveInfinity);
                
                view._dateRangeView.ShiftTranslationTo(view._dateRangeView.TranslationY, top * (view._dateRangeView.Height - requestSize.Request.Height), val => view._dateRangeView.TranslationY = val, 250, null,
                    (d, b) => view._dateRangeView.IsVisible = false);
            
                return;
            }

            // The implicit flag is cleared once here, so only the one close started by
            // IsDateRangeVisiblePropertyChanged skips the slide-back.
            if (view._isDateChooserVisibleChangedImplicitly)
            {
                view._isDateChooserVisibleChangedImplicitly = false;
                return;
            }
                
            
            view._dateRangeView.IsVisible = true;
            // Visible part of the chooser, allowing for its own translation. For example, a height
            // of 300 with TranslationY 50 and top 1 gives 250, so the range panel starts at 1 *
            // (400 - 250) = 150 and moves toward 2.
            var visibleHeight = view._dateChooserView.Height - top * view._dateChooserView.TranslationY;
            view._dateRangeView.ShiftTranslationTo(top * (view._dateRangeView.Height - visibleHeight), 2 * top, val => view._dateRangeView.TranslationY = val);

        }
        public bool IsDateChooserVisible
        {
            get => (bool) GetValue(IsDateChooserVisibleProperty);
            set => SetValue(IsDateChooserVisibleProperty, value);
        }
        
        public bool IsToolbaDateRangeVisible
        {
            get => (bool) GetValue(IsToolbaDateRangeVisibleProperty);
            set => SetValue(IsToolbaDateRangeVisibleProperty, value);
        }

        private static void DynamicItemCommonBackgroundColorPropertyChanged(
            BindableObject bindable,
            object oldValue,
            object newValue)
        {
            if (!(bindable is BuysHistoryView view) || !(newValue is Color color)) return;
            
            // Wraps the resource colour in a SolidColorBrush so the outline can be bound as a
            // Brush, and it follows theme changes made through the dynamic resource.
            view.SetValue(FrameOutlineBrushProperty, new SolidColorBrush(color));
        }
        public Color DynamicItemCommonBackgroundColor
        {
            get => (Color) GetValue(DynamicItemCommonBackgroundColorProperty);
            set => SetValue(DynamicItemCommonBackgroundColorProperty, value);
        }
        
        public Brush FrameOutlineBrush
        {
            get => (Brush) GetValue(FrameOutlineBrushProperty);
            set => SetValue(FrameOutlineBrushProperty, value);
        }

        public BuysHistoryView()
        {
            // Binds each property to the same-named view-model member. SelectedMonth takes the
            // view model's value only once; after that the view sets it itself from taps and
            // scrolling.
            this.SetBinding(BuysHistoryProperty, nameof(BuysHistory));
            this.SetBinding(SelectedMonthProperty, nameof(SelectedMonth), BindingMode.OneTime);
            this.SetBinding(IsDateRangeVisibleProperty, nameof(IsDateRangeVisible));
            this.SetBinding(IsDateChooserVisibleProperty, nameof(IsDateChooserVisible));
            
            SetDynamicResource(DynamicTonnedBackgroundColorProperty, "TonnedBackgroundColor");
            SetDynamicResource(DynamicItemCommonBackgroundColorProperty, "ItemCommonBackgroundColor");

            // The SizeChanged handlers are attached after InitializeComponent, because the named
            // elements exist only after it runs.
            InitializeComponent();
            
            SizeChanged += View_SizeChanged;
            ContentScrollableCollectionView.SizeChanged += ContentScrollableCollectionView_SizeChanged;
            MonthStackLayout.SizeChanged += MonthStackLayout_SizeChanged;
            MonthScrollView.SizeChanged += MonthScrollView_SizeChanged;
        }

        private void MonthScrollView_SizeChanged(object sender, EventArgs e)
        {
            // Unsubscribes first so this runs only on the first sizing. It shows the newest month:
            // with content 1200 wide and a viewport of 400, it scrolls to 800, highlights the last
            // child and scrolls the content to it without animation. Last() throws if the strip
            // has no children.
            MonthScrollView.SizeChanged -= MonthScrollView_SizeChanged;
            
            MonthScrollView.ScrollToAsync(MonthScrollView.ContentSize.Width - MonthScrollView.Width, 0, false);
            // SelectMonthFilterItem is called directly, so _monthFilterlastAppliedIndex stays -1
            // and a later call to SelectMonthFilterToAsync for this index still runs.
            SelectMonthFilterItem(MonthStackLayout.Children.Count - 1);
            SelectMonthContentToAsync(MonthStackLayout.Children.Last().BindingContext, false).SuppressWarning();
        }

        private void ContentScrollableCollectionView_SizeChanged(object sender, EventArgs e)
        {
            ContentScrollableCollectionView.SizeChanged -= ContentScrollableCollectionView_SizeChanged;
            _isContentCollectionViewAppearedTaskSource.TrySetResult(true);
        }

        private void MonthStackLayout_SizeChanged(object sender, EventArgs e)
        {
            MonthStackLayout.SizeChanged -= MonthStackLayout_SizeChanged;
            _isMonthFilterLayoutAppearedTaskSource.TrySetResult(true);
        }

        private async void View_SizeChanged(object sender, EventArgs e)
        {
            // Runs on every size change, not just the first.
            LoadDeferredViews();
        }
        
        private async void MonthRootItem_Tapped(object sender, EventArgs e)
        {
            if (!(sender is View monthRootItem)) return;
            var tappedIndex = MonthStackLayout.Children.IndexOf(monthRootItem);
            
            // The requested index and the tap flag are set before any scrolling, so the Scrolled
            // events raised by the programmatic scroll below are ignored.
            _monthRequestedIndex = tappedIndex;
            _isMonthTapped = true;
                
            if (monthRootItem.BindingContext is BuysHistoryItemViewModel itemViewModel)
            {
                SetValue(SelectedMonthProperty, itemViewModel.DateTime);
            }
            
            // The content is scrolled first without animation, then the strip is centred with
            // animation.
            await SelectMonthContentToAsync(monthRootItem.BindingContext, false);
            await SelectMonthFilterToAsync(tappedIndex, true);
        }

        private async void ContentScrollableCollectionView_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            // Any scroll movement cancels a pending touch-up snap by resolving its wait as false.
            if (_scrollEndsTaskSource != null)
            {
                _scrollEndsTaskSource.TrySetResult(false);
            }

            if (_isMonthTapped)
            {
                if (_monthRequestedIndex == e.CenterItemIndex)
                {
                    _monthRequestedIndex = -1;
                    _isMonthTapped = false;
                }

                return;
            }

            if (_monthContentlastAppliedIndex == e.CenterItemIndex)
            {
                return;
            }

            _monthContentlastAppliedIndex = e.CenterItemIndex;
            
            // Assumes BuysHistory is ordered the same way as the collection, so CenterItemIndex
            // also indexes the list.
            var buyHistoryItem = BuysHistory.ElementAt(_monthContentlastAppliedIndex);
            SetValue(SelectedMonthProperty, buyHistoryItem.DateTime);
            
            await SelectMonthFilterToAsync(_monthContentlastAppliedIndex, true).ConfigureAwait(false);
        }
        
        
        private async Task SelectMonthFilterToAsync(int index, bool animate)
        {
            // Repeated requests for the applied index do nothing, which stops continuous Scrolled
            // events from restarting the strip scroll.
            if (_monthFilterlastAppliedIndex == index) return;

            _monthFilterlastAppliedIndex = index;
            SelectMonthFilterItem(index);
            
            await _isMonthFilterLayoutAppearedTaskSource.Task;
            
            // For a non-animated call it yields briefly before reading the child Bounds and
            // scrolling.
            if (!animate)
            {
                await Task.Delay(1);
            }
            
            var selectedMonth = MonthStackLayout.Children.ElementAt(index);
            
            var scrollViewWidthCenter = MonthScrollView.Width / 2;
            
            // Centres the chosen month, clamped to the ends. With a viewport of 400 and content of
            // 1200: a centre of 600 gives 400; a centre of 1100 leaves only 100 to the right, less
            // than 200, so the result is 800; a centre of 150 gives 0.
            var destination = selectedMonth.Bounds.Center.X - scrollViewWidthCenter;
            
            if (MonthScrollView.ContentSize.Width - selectedMonth.Bounds.Center.X < scrollViewWidthCenter)
            {
                destination = MonthScrollView.ContentSize.Width - MonthScrollView.Width;
            }
            else if (selectedMonth.Bounds.Center.X < scrollViewWidthCenter)
            {
                destination = 0;
            }

            await MonthScrollView.ScrollToAsync(destination, 0, animate).ConfigureAwait(false);
        }
        
        private async Task SelectMonthContentToAsync(object context, bool animate)
        {
            await _isContentCollectionViewAppearedTaskSource.Task;
            
            // A non-animated scroll waits 100 ms on iOS and 1 ms on other platforms before
            // ScrollTo.
            if (!animate)
            {
                if (Device.RuntimePlatform.Equals("iOS"))
                {
                    await Task.Delay(100);
                }
                else
                {
                    await Task.Delay(1);
                }
            }
            
            ContentScrollableCollectionView.ScrollTo(context, position: ScrollToPosition.Center, animate: animate);
        }

        private async void ContentScrollableCollectionView_OnTouchUp(object sender, EventArgs e)
        {
            if (_scrollEndsTaskSource != null)
            {
                // An earlier wait that has not finished yet is resolved false, so its handler
                // stops before snapping.
                if (!_scrollEndsTaskSource.Task.Status.Equals(TaskStatus.RanToCompletion))
                {
                    _scrollEndsTaskSource.TrySetResult(false);
                }
            }
            
            _scrollEndsTaskSource = new TaskCompletionSource<bool>();
            // The timer resolves whatever source the field holds after 50 ms; if no Scrolled event
            // came in between, the wait below returns true.
            Task.Run(async () =>
            {
                await Task.Delay(50);
                _scrollEndsTaskSource.TrySetResult(true);
            }).SuppressWarning();

            var isEnded = await _scrollEndsTaskSource.Task;
            if (!isEnded) return;

            // No snap happens until a manual scroll has recorded a centred index (0 or more).
            if (!(sender is ScrollableCollectionView collectionView) || _monthContentlastAppliedIndex < 0) return;
            
            // Snaps the centred item fully to the centre with animation once the scroll has
            // settled.
            collectionView.ScrollTo(_monthContentlastAppliedIndex, position: ScrollToPosition.Center, animate: true);
        }
        
        private void DraggableDateChooser_OnShow(object sender, EventArgs e)
        {
            if (!(_dateChooserView is ContentView contentView)) return;
            
            // Forwards show to the first ModernDatePicker inside the chooser content, if there is
            // one.
            var modernDatePicker = GetChild<ModernDatePicker>(contentView.Content);
            if (modernDatePicker == null) return;
            
            modernDatePicker.OnShow();
        }
        
        private void DraggableView_OnHide(object sender, EventArgs e)
        {
            if (!(_dateChooserView is ContentView contentView)) return;
            
            var modernDatePicker = GetChild<ModernDatePicker>(contentView.Content);
            if (modernDatePicker == null) return;
            
            modernDatePicker.OnHide();
        }
        
        /// <summary>
        /// Depth-first, pre-order search. Each child of a Layout is tested before its own subtree
        /// is searched, and a non-Layout root is tested directly. A Layout passed in as the root is
        /// searched but never returned itself. Returns null when nothing matches.
        /// </summary>
        private T GetChild<T>(View rootView) where T : View
        {
            if (rootView is Layout rootLayout)
            {
                foreach (View child in rootLayout.Children)
                {
                    if (child is T childView)
                    {
                        return childView;
                    }

                    var result = GetChild<T>(child);
                    if (result != null)
                    {
                        return result;
                    }
                }
            }
            else
            {
                if (rootView is T requestedView)
                {
                    return requestedView;
                }
            }

            return null;
        }
        
        private void TonedBackgroundVGrid_OnPress(object sender, EventArgs e)
        {
            // Closing the range through the property runs its callback, which fades the backdrop
            // and also closes the chooser.
            SetValue(IsDateRangeVisibleProperty, false);
        }
        
        private void SelectMonthFilterItem(int index)
        {
            // Every child is reset to Normal before one is marked Selected, so exactly one month
            // shows as selected. ElementAt throws if the index is out of range.
            var unselectedItems = MonthStackLayout.Children.ToList();
            unselectedItems.ForEach(x => VisualStateManager.GoToState(x, "Normal"));
            VisualStateManager.GoToState(unselectedItems.ElementAt(index), "Selected");
        }
        
        public override void Dispose()
        {
            // Teardown order: clear gestures and triggers, remove bindings and the dynamic
            // resource, detach the backdrop, unhook handlers, dispose child views, and call
            // base.Dispose last.
            RemoveCalendarStackLayout.GestureRecognizers.Clear();
            RemoveCalendarStackLayout.Triggers.Clear();

            DateFromToStackLayout.GestureRecognizers.Clear();
            DateFromToStackLayout.Triggers.Clear();
            ChaptersSwitch.Dispose();
            ModernActivityIndicatorView.Triggers.Clear();
            
            RemoveBinding(BuysHistoryProperty);
            RemoveBinding(SelectedMonthProperty);
            RemoveBinding(IsDateRangeVisibleProperty);
            RemoveBinding(IsDateChooserVisibleProperty);
            RemoveBinding(IsToolbaDateRangeVisibleProperty);
            RemoveDynamicResource(DynamicTonnedBackgroundColorProperty);
            RemoveBinding(FrameOutlineBrushProperty);

            _tonedBackgroundGrid.RemoveBinding(BackgroundColorProperty);
            _tonedBackgroundGrid.Effects.Clear();
            _tonedBackgroundGrid.OnPress -= TonedBackgroundVGrid_OnPress;
            
            this.SizeChanged -= View_SizeChanged;
            ContentScrollableCollectionView.Scrolled -= ContentScrollableCollectionView_Scrolled;

            // The connectivity handler is removed only if BindingContext is still a
            // BuysHistoryViewModel at this point.
            if (this.BindingContext is BuysHistoryViewModel viewModel)
            {
                viewModel.Connectivity.ConnectivityChanged -= OnConnectivityChanged;
            }

            // Iterates over a copy of RootGrid.Children and disposes only the children that are
            // DisposableView.
            RootGrid.Children.ToList().ForEach(x =>
            {
                if (x is DisposableView view)
                {
                    view.Dispose();
                }
            });

            // The empty-state splash is looked up by its XAML name inside the date-range
            // collection and disposed after its triggers are cleared.
            if (_dateRangeCollectionView.FindByName("ModernEmptySplashView") is ModernEmptySplashView modernEmptySplashView)
            {
                modernEmptySplashView.Triggers.Clear();
                modernEmptySplashView.Dispose();
            }
            
            if (_dateChooserView is DisposableView disposableChooserView)
            {
                disposableChooserView.Dispose();
            }

            if (_dateRangeView is DisposableView disposableRangeView)
            {
                disposableRangeView.Dispose();
            }
            
            base.Dispose();
        }
    }
}
