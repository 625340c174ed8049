/*
 * Shows a date as three snapping scroll columns for day, month and year, and keeps the bindable
 * SelectedDate in step with them both ways. MinDate and MaxDate together build the year list; a
 * SelectedDate set from outside waits for that list and for OnShow, then animates all three
 * columns to it. When the user scrolls a column, its handler waits for scrolling to settle, snaps
 * the nearest item into the middle third of the view, reads all three columns and writes
 * SelectedDate back. Flags and cancellation sources shared between the handlers stop programmatic
 * scrolls from being treated as user input and let the most recent column change win.
 */
using Loyalty.Mobile.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ModernDatePicker : DisposableView
    {
        public static readonly BindableProperty MinDateProperty = BindableProperty.Create(nameof(MinDate), typeof(DateTime?), typeof(ModernDatePicker), null, propertyChanged: MinDatePropertyChanged);
        public static readonly BindableProperty MaxDateProperty = BindableProperty.Create(nameof(MaxDate), typeof(DateTime?), typeof(ModernDatePicker), null, propertyChanged: MaxDatePropertyChanged);
        public static readonly BindableProperty SelectedDateProperty = BindableProperty.Create(nameof(SelectedDate), typeof(DateTime?), typeof(ModernDatePicker), null, propertyChanged: SelectedDatePropertyChanged);
        public static readonly BindableProperty MainColorProperty = BindableProperty.Create(nameof(MainColor), typeof(Color), typeof(ModernDatePicker), Color.White);
        public static readonly BindableProperty YearCollectionProperty = BindableProperty.Create(nameof(YearCollection), typeof(List<string>), typeof(ModernDatePicker));

        /// <summary>
        /// Year strings from MinDate's year to MaxDate's year, padded with "0" at both ends like
        /// the day and month lists; a year's index in this list is what the year column scrolls to.
        /// </summary>
        private List<string> _yearCollection;
        /// <summary>
        /// Completed by the first SetYearCollection; being readonly, it is never replaced, so later
        /// year rebuilds do not make SelectedDate wait again.
        /// </summary>
        private readonly TaskCompletionSource<bool> _yearCollectionInitTaskCompletionSource = new TaskCompletionSource<bool>();
        /// <summary>
        /// Completed by OnShow and replaced by OnHide, so date scrolling waits until the view is
        /// shown.
        /// </summary>
        private TaskCompletionSource<bool> _appearingTaskCompletionSource = new TaskCompletionSource<bool>();

        /// <summary>
        /// While false, the day column's Scrolled events are ignored, because the scroll comes from
        /// a snap or programmatic animation, not from the user; the month and year flags work the
        /// same way.
        /// </summary>
        private bool _isDayScrollable = true;
        private bool _isMonthScrollable = true;
        private bool _isYearScrollable = true;
        /// <summary>
        /// Shared by all three columns: starting a new snap cancels the previous one, so only the
        /// latest column change writes SelectedDate.
        /// </summary>
        private CancellationTokenSource _selectedDateModificationTokenSource;
        private CancellationTokenSource _dayScrollingTokenSource = new CancellationTokenSource();
        private CancellationTokenSource _monthScrollingTokenSource = new CancellationTokenSource();
        private CancellationTokenSource _yearScrollingTokenSource = new CancellationTokenSource();
        private bool _isSelectedDateTuning = false;
        /// <summary>
        /// Animation durations in milliseconds: the shorter one for snapping after user scrolls,
        /// the longer one for jumping to a SelectedDate set from outside.
        /// </summary>
        private uint _defaultAnimationLength = 300;
        private uint _initAnimationLength = 1000;

        public ModernDatePicker()
        {
            // The leading "0" pad puts each day at the index equal to its number (day 5 at index
            // 5), and the pads at both ends let the first and last real item be scrolled into the
            // middle band.
            var dayCollection = Enumerable.Range(1, 31).Select(x => x.ToString()).ToList();
            dayCollection.Insert(0, "0");
            dayCollection.Add("0");
            DayCollection = dayCollection;

            // Months get the same padding, so index 1 to 12 is the month number that DateTime
            // expects.
            var monthCollection = Enumerable.Range(1, 12).Select(x => Enum.GetName(typeof(OfMonths), x)).ToList().ToList();
            monthCollection.Insert(0, "0");
            monthCollection.Add("0");
            MonthCollection = monthCollection;

            SetValue(YearCollectionProperty, new ObservableCollection<string>());

            InitializeComponent();

            DayCollectionScrollView.Scrolled += DayCollectionScrollView_Scrolled;
            MonthCollectionScrollView.Scrolled += MonthCollectionScrollView_Scrolled;
            YearCollectionScrollView.Scrolled += YearCollectionScrollView_Scrolled;
        }

        public DateTime? MinDate
        {
            get => (DateTime?)GetValue(MinDateProperty);
            set => SetValue(MinDateProperty, value);
        }

        public static void MinDatePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Builds the year list only once both bounds are set and not default(DateTime);
            // whichever of MinDate or MaxDate arrives second triggers it.
            if (newValue != null &&
                bindable is ModernDatePicker view &&
                view.MaxDate.HasValue && view.MaxDate.Value != default(DateTime) &&
                !newValue.Equals(default(DateTime)) &&
                view.MaxDate.HasValue)
            {
                view.SetYearCollection();
            }
        }

        public DateTime? MaxDate
        {
            get => (DateTime?)GetValue(MaxDateProperty);
            set => SetValue(MaxDateProperty, value);
        }

        public static void MaxDatePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Mirrors MinDatePropertyChanged, so the binding order of the two bounds does not
            // matter.
            if (newValue != null &&
                bindable is ModernDatePicker view &&
                view.MinDate.HasValue && view.MinDate.Value != default(DateTime) &&
                !newValue.Equals(default(DateTime)) &&
                view.MinDate.HasValue)
            {
                view.SetYearCollection();
            }
        }

        public DateTime? SelectedDate
        {
            get => (DateTime?)GetValue(SelectedDateProperty);
            set => SetValue(SelectedDateProperty, value);
        }

        public static async void SelectedDatePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Skips changes made by UpdateSelectedDateAsync itself (_isSelectedDateTuning), so a
            // value read from the columns is not scrolled to again.
            if (bindable is ModernDatePicker view &&
                view._isSelectedDateTuning == false &&
                newValue is DateTime dateTime &&
                !dateTime.Equals(default(DateTime)))
            {
                await view._yearCollectionInitTaskCompletionSource.Task;

                // Day and month need no lookup because their indices equal their values; the year
                // must be found in the list, and a year outside MinDate..MaxDate leaves the
                // columns as they are.
                var yearIndex = view._yearCollection.IndexOf(dateTime.Year.ToString());
                if (yearIndex < 0)
                {
                    return;
                }
                await view.ScrollToDateAsync(dateTime.Day, dateTime.Month, yearIndex, view._initAnimationLength).ConfigureAwait(false);
            }
        }

        public Color MainColor
        {
            get => (Color)GetValue(MainColorProperty);
            private set => SetValue(MainColorProperty, value);
        }

        public List<string> DayCollection { get; }

        public List<string> MonthCollection { get; }

        public List<string> YearCollection
        {
            get => (List<string>)GetValue(YearCollectionProperty);
            set => SetValue(YearCollectionProperty, value);
        }

        #region Events
        private async void DayCollectionScrollView_Scrolled(object sender, ScrolledEventArgs e)
        {
            if (!_isDayScrollable)
            {
                return;
            }

            // Debounce: each Scrolled event cancels the previous 100 ms wait, so only the last
            // event of a burst reaches the snapping code.
            _dayScrollingTokenSource.Cancel();
            _dayScrollingTokenSource = new CancellationTokenSource();
            try
            {
                await Task.Delay(100, _dayScrollingTokenSource.Token);
            }
            catch (TaskCanceledException)
            {
                return;
            }

            // Set before the snap so that the Scrolled events raised by ScrollTo's own animation
            // return at once instead of restarting this handler.
            _isDayScrollable = false;

            // Cancels a snap from the month or year column that is still running, so its
            // UpdateSelectedDateAsync is skipped and this column's result is the one written.
            _selectedDateModificationTokenSource?.Cancel();
            var currentDateModificationTokenSource = new CancellationTokenSource();
            _selectedDateModificationTokenSource = currentDateModificationTokenSource;

            var index = GetSelectedIndex(DayCollectionScrollView, DayCollectionContainer);
            // GetSelectedIndex returns -1 when nothing overlaps the middle band and can return the
            // trailing pad at index 32, so the index is clamped to the real days 1 to 31.
            if (index <= 0)
            {
                index = 1;
            }
            else if (index > 31)
            {
                index = 31;
            }

            await ScrollTo(DayCollectionScrollView, DayCollectionContainer, index, _defaultAnimationLength);

            // If another column started a snap while this one animated, that column writes the
            // date instead.
            if (currentDateModificationTokenSource.IsCancellationRequested == false)
            {
                await UpdateSelectedDateAsync().ConfigureAwait(false);
            }

            _isDayScrollable = true;
        }

        private async void MonthCollectionScrollView_Scrolled(object sender, ScrolledEventArgs e)
        {
            if (!_isMonthScrollable)
            {
                return;
            }

            _monthScrollingTokenSource.Cancel();
            _monthScrollingTokenSource = new CancellationTokenSource();
            try
            {
                await Task.Delay(100, _monthScrollingTokenSource.Token);
            }
            catch (TaskCanceledException)
            {
                return;
            }

            _isMonthScrollable = false;

            _selectedDateModificationTokenSource?.Cancel();
            var currentDateModificationTokenSource = new CancellationTokenSource();
            _selectedDateModificationTokenSource = currentDateModificationTokenSource;

            var index = GetSelectedIndex(MonthCollectionScrollView, MonthCollectionContainer);
            if (index <= 0)
            {
                index = 1;
            }
            else if (index > 12)
            {
                index = 12;
            }

            await ScrollTo(MonthCollectionScrollView, MonthCollectionContainer, index, _defaultAnimationLength);

            if (currentDateModificationTokenSource.IsCancellationRequested == false)
            {
                await UpdateSelectedDateAsync().ConfigureAwait(false);
            }

            _isMonthScrollable = true;
        }

        private async void YearCollectionScrollView_Scrolled(object sender, ScrolledEventArgs e)
        {
            if (!_isYearScrollable)
            {
                return;
            }

            _yearScrollingTokenSource.Cancel();
            _yearScrollingTokenSource = new CancellationTokenSource();
            try
            {
                await Task.Delay(100, _yearScrollingTokenSource.Token);
            }
            catch (TaskCanceledException)
            {
                return;
            }

            _isYearScrollable = false;

            _selectedDateModificationTokenSource?.Cancel();
            var currentDateModificationTokenSource = new CancellationTokenSource();
            _selectedDateModificationTokenSource = currentDateModificationTokenSource;

            var index = GetSelectedIndex(YearCollectionScrollView, YearCollectionContainer);
            if (index <= 0)
            {
                index = 1;
            }
            else if (index >= _yearCollection.Count - 1)
            {
                index = _yearCollection.Count - 2;
            }

            await ScrollTo(YearCollectionScrollView, YearCollectionContainer, index, _defaultAnimationLength);

            if (currentDateModificationTokenSource.IsCancellationRequested == false)
            {
                await UpdateSelectedDateAsync().ConfigureAwait(false);
            }

            _isYearScrollable = true;
        }
        #endregion

        private void SetYearCollection()
        {
            // Count is the inclusive span of years, e.g. 2000 to 2002 gives 2002 - 2000 + 1 = 3
            // entries.
            _yearCollection = Enumerable.Range(MinDate.Value.Year, MaxDate.Value.Year - MinDate.Value.Year + 1).Select(x => x.ToString()).ToList();
            _yearCollection.Insert(0, "0");
            _yearCollection.Add("0");

            // Stores the new list in YearCollection so the year column shows it, then releases any
            // SelectedDate change that is waiting for the list.
            SetValue(YearCollectionProperty, _yearCollection);

            _yearCollectionInitTaskCompletionSource.TrySetResult(true);
        }

        #region Scroll to
        private async Task ScrollToDateAsync(int day, int month, int year, uint length)
        {
            // Waits until OnShow has run, so the scroll positions are measured on a laid-out,
            // visible view.
            await _appearingTaskCompletionSource.Task;

            // Turns off all three Scrolled handlers while the columns animate together, so the
            // jump is not read back as user input.
            _isDayScrollable = _isMonthScrollable = _isYearScrollable = false;
            await Task.WhenAll(ScrollToDayAsync(day, length), ScrollToMonthAsync(month, length), ScrollToYearAsync(year, length)).ConfigureAwait(false);
            _isDayScrollable = _isMonthScrollable = _isYearScrollable = true;
        }

        private Task ScrollToDayAsync(int dayIndex, uint length) =>
            ScrollTo(DayCollectionScrollView, DayCollectionContainer, dayIndex, length);

        private Task ScrollToMonthAsync(int monthIndex, uint length) =>
            ScrollTo(MonthCollectionScrollView, MonthCollectionContainer, monthIndex, length);

        private Task ScrollToYearAsync(int yearIndex, uint length) =>
            ScrollTo(YearCollectionScrollView, YearCollectionContainer, yearIndex, length);

        private async Task ScrollTo(ScrollView scrollView, StackLayout stackLayout, int index, uint length)
        {
            var scrollanimationEndTaskSource = new TaskCompletionSource<bool>();

            // Scroll position that would put the item at the given index at the top of the view.
            var destinationPoint = scrollView.GetScrollPositionForElement(stackLayout.Children.ElementAt(index), ScrollToPosition.Start);
            var startScrollY = scrollView.ScrollY;
            // Moves the item down by a third of the view's height, into the middle band that
            // GetSelectedIndex reads: height 300 and item position 500 give 400, leaving the item
            // 100 units below the top.
            var endScrollY = destinationPoint.Y - scrollView.Height / 3;
            // Calls ScrollToAsync without its own animation on each frame (every 16 ms) for the
            // given length, so Easing controls the motion; the finished callback completes the
            // task this method awaits.
            new Animation(y => scrollView.ScrollToAsync(destinationPoint.X, y, false), startScrollY, endScrollY).Commit(scrollView, "scrollAnimation", 16, length, Easing.CubicInOut, (d, b) => scrollanimationEndTaskSource.TrySetResult(true));

            await scrollanimationEndTaskSource.Task.ConfigureAwait(false);
        }

        private int GetSelectedIndex(ScrollView scrollView, StackLayout stackLayout)
        {
            (int selectedIndex, Rectangle visibleRegion) = (-1, Rectangle.Zero);
            // The middle band is the middle third of the view: height 300 at ScrollY 400 gives the
            // band 500 to 600 in content coordinates.
            var scrollViewHeight = scrollView.Height / 3;
            var scrollViewRect = new Rectangle(0, scrollView.ScrollY + scrollViewHeight, 1, scrollViewHeight);

            // Starts at 1 to skip the leading pad; the trailing pad can still be returned, and
            // callers clamp it.
            for (int i = 1; i < stackLayout.Children.Count; i++)
            {
                var child = stackLayout.Children.ElementAt(i);
                var destinationPoint = scrollView.GetScrollPositionForElement(child, ScrollToPosition.Start);
                var childRect = new Rectangle(0, destinationPoint.Y, 1, child.Height);

                var intersect = scrollViewRect.Intersect(childRect);
                if (intersect.Height > 0)
                {
                    // Keeps the child with the largest overlap with the band; items are stacked in
                    // order, so once the overlap starts to shrink or ends, later children cannot
                    // overlap more and the loop stops.
                    if (selectedIndex < 0 || (selectedIndex >= 0 && visibleRegion.Height < intersect.Height))
                    {
                        (selectedIndex, visibleRegion) = (i, intersect);
                        continue;
                    }
                    else if (selectedIndex >= 0 && visibleRegion.Height > intersect.Height)
                    {
                        break;
                    }
                }
                else if (selectedIndex >= 0)
                {
                    break;
                }
            }

            return selectedIndex;
        }
        #endregion

        private async Task UpdateSelectedDateAsync()
        {
            // Because of the leading pad, the day and month indices are the day and month numbers,
            // while the year must be parsed from its list entry.
            var dayIndex = GetSelectedIndex(DayCollectionScrollView, DayCollectionContainer);
            var day = dayIndex;
            var month = GetSelectedIndex(MonthCollectionScrollView, MonthCollectionContainer);
            var year = int.Parse(_yearCollection.ElementAt(GetSelectedIndex(YearCollectionScrollView, YearCollectionContainer)));

            var daysCount = DateTime.DaysInMonth(year, month);
            DateTime dateTime;
            // A day past the end of the month, such as 31 with February 2023 (28 days), is lowered
            // to the last valid day, and the day column scrolls there with its handler turned off.
            if (dayIndex > daysCount)
            {
                day = daysCount;
                dateTime = new DateTime(year, month, day).Date;

                _isDayScrollable = false;
                await ScrollTo(DayCollectionScrollView, DayCollectionContainer, day, _defaultAnimationLength);
                _isDayScrollable = true;
            }
            else
            {
                dateTime = new DateTime(year, month, day);
            }

            // Marks the write as coming from the columns, so SelectedDatePropertyChanged does not
            // scroll them back to the same date.
            _isSelectedDateTuning = true;
            SetValue(SelectedDateProperty, dateTime);
            _isSelectedDateTuning = false;
        }

        public void OnShow() => _appearingTaskCompletionSource.TrySetResult(true);

        public void OnHide()
        {
            // Resets only a completed source, so callers waiting on one that is not yet complete
            // still resume on the next OnShow, while after a hide new date scrolls wait for the
            // next show.
            if (_appearingTaskCompletionSource.Task.Status.Equals(TaskStatus.RanToCompletion))
            {
                _appearingTaskCompletionSource = new TaskCompletionSource<bool>();
            }
        }

        public override void Dispose()
        {
            // Clears bindings and unhooks the three Scrolled handlers before the base dispose, so
            // a late scroll event or binding update no longer reaches this view.
            RemoveBinding(MinDateProperty);
            RemoveBinding(MaxDateProperty);
            RemoveBinding(SelectedDateProperty);
            RemoveBinding(MainColorProperty);
            RemoveBinding(YearCollectionProperty);

            DayCollectionScrollView.Scrolled -= DayCollectionScrollView_Scrolled;
            MonthCollectionScrollView.Scrolled -= MonthCollectionScrollView_Scrolled;
            YearCollectionScrollView.Scrolled -= YearCollectionScrollView_Scrolled;

            base.Dispose();
        }
    }
}
