/*
 * Turns taps and swipes on a web view into commands by hit-testing points against rectangles
 * captured from other views. The constructor creates size-changed commands that callers invoke
 * with a View, and each stores a rectangle for its view in a private field. Later calls to
 * AccessAreaPressedCommand with a Point, or to Swiped, read those rectangles. Until a size-changed
 * command has run, its rectangle keeps the default value. Pressed and swipe commands are bindable
 * properties supplied from outside, and the touch events fire only when a caller invokes the Raise
 * methods.
 */
using System;
using System.Windows.Input;
using Loyalty.Mobile.ViewModels.Args;
using Xamarin.Forms;

namespace Loyalty.Mobile.Views
{
    public class TransparentBackgroundWebView : CustomWebView
    {
        /// <summary>
        /// All seven properties bind one way, so values flow from the binding source into this view
        /// only.
        /// </summary>
        public static readonly BindableProperty IndicatorDescriptionSwipeCommandProperty = BindableProperty.Create(nameof(IndicatorDescriptionSwipeCommand), typeof(ICommand), typeof(TransparentBackgroundWebView), default(ICommand), BindingMode.OneWay);
        public static readonly BindableProperty CurrentOfferOffsetProperty = BindableProperty.Create(nameof(CurrentOfferOffset), typeof(int), typeof(TransparentBackgroundWebView), default(int), BindingMode.OneWay);
        /// <summary>
        /// Starts true, so the view reports an empty source until a binding supplies another value.
        /// </summary>
        public static readonly BindableProperty IsSourceEmptyProperty = BindableProperty.Create(nameof(IsSourceEmpty), typeof(bool), typeof(TransparentBackgroundWebView), true, BindingMode.OneWay);
        public static readonly BindableProperty SplashCardViewPressedCommandProperty = BindableProperty.Create(nameof(SplashCardViewPressedCommand), typeof(ICommand), typeof(TransparentBackgroundWebView), default(ICommand), BindingMode.OneWay);
        public static readonly BindableProperty BuysHistoryToolbarItemButtonPressedCommandProperty = BindableProperty.Create(nameof(BuysHistoryToolbarItemButtonPressedCommand), typeof(ICommand), typeof(TransparentBackgroundWebView), default(ICommand), BindingMode.OneWay);
        public static readonly BindableProperty NotificationsToolbarItemButtonPressedCommandProperty = BindableProperty.Create(nameof(NotificationsToolbarItemButtonPressedCommand), typeof(ICommand), typeof(TransparentBackgroundWebView), default(ICommand), BindingMode.OneWay);
        public static readonly BindableProperty PricecheckerToolbarItemButtonPressedCommandProperty = BindableProperty.Create(nameof(PricecheckerToolbarItemButtonPressedCommand), typeof(ICommand), typeof(TransparentBackgroundWebView), default(ICommand), BindingMode.OneWay);

        /// <summary>
        /// Hit areas, one per target; each is written only by its size-changed handler and read by
        /// the press or swipe checks.
        /// </summary>
        Rectangle _cardRect;
        Rectangle _buysHistoryToolbarItemRect;
        Rectangle _notificationsToolbarItemRect;
        Rectangle _pricecheckerToolbarItemRect;
        Rectangle _indicatorDescriptionRect;

        /// <summary>
        /// OffsetHeightChanged is raised with CommonArgs&lt;double&gt; although it is declared as
        /// plain EventHandler, so subscribers must cast the args to read the height.
        /// </summary>
        public event EventHandler OffsetHeightChanged;
        public event EventHandler TouchDown;
        public event EventHandler TouchUp;

        /// <summary>
        /// Plain properties without bindable backing; the constructor fills them with commands that
        /// route into the private handlers.
        /// </summary>
        public ICommand OffsetHeightChangedCommand { get; set; }
        public ICommand IndicatorDescriptionSwipeCommand { get => (ICommand)GetValue(IndicatorDescriptionSwipeCommandProperty); set => SetValue(IndicatorDescriptionSwipeCommandProperty, value); }
        public ICommand AccessAreaPressedCommand { get; set; }

        public int CurrentOfferOffset { get => (int)GetValue(CurrentOfferOffsetProperty); set => SetValue(CurrentOfferOffsetProperty, value); }
        public bool IsSourceEmpty { get => (bool)GetValue(IsSourceEmptyProperty); set => SetValue(IsSourceEmptyProperty, value); }

        public ICommand SplashCardViewSizeChangedCommand { get; set; }
        public ICommand SplashCardViewPressedCommand { get => (ICommand)GetValue(SplashCardViewPressedCommandProperty); set => SetValue(SplashCardViewPressedCommandProperty, value); }

        public ICommand BuysHistoryToolbarItemButtonSizeChangedCommand { get; set; }
        public ICommand BuysHistoryToolbarItemButtonPressedCommand { get => (ICommand)GetValue(BuysHistoryToolbarItemButtonPressedCommandProperty); set => SetValue(BuysHistoryToolbarItemButtonPressedCommandProperty, value); }

        public ICommand NotificationsToolbarItemButtonSizeChangedCommand { get; set; }
        public ICommand NotificationsToolbarItemButtonPressedCommand { get => (ICommand)GetValue(NotificationsToolbarItemButtonPressedCommandProperty); set => SetValue(NotificationsToolbarItemButtonPressedCommandProperty, value); }

        public ICommand PricecheckerToolbarItemButtonSizeChangedCommand { get; set; }
        public ICommand PricecheckerToolbarItemButtonPressedCommand { get => (ICommand)GetValue(PricecheckerToolbarItemButtonPressedCommandProperty); set => SetValue(PricecheckerToolbarItemButtonPressedCommandProperty, value); }

        public ICommand IndicatorDescriptionSizeChangedCommand { get; set; }

        public TransparentBackgroundWebView()
        {
            // Every handler wrapped here returns early on a parameter of the wrong type, so
            // invoking one of these commands with null does nothing.
            SplashCardViewSizeChangedCommand = new Command(SplashCardFrame_SizeChanged);
            BuysHistoryToolbarItemButtonSizeChangedCommand = new Command(BuysHistoryToolbarItemButton_SizeChanged);
            NotificationsToolbarItemButtonSizeChangedCommand = new Command(NotificationsToolbarItemButton_SizeChanged);
            PricecheckerToolbarItemButtonSizeChangedCommand = new Command(PricecheckerToolbarItemButton_SizeChanged);
            IndicatorDescriptionSizeChangedCommand = new Command(IndicatorDescription_SizeChanged);
            OffsetHeightChangedCommand = new Command(UpdateOffsetHeightHandler);
            AccessAreaPressedCommand = new Command(AccessAreaPressedHandler);
        }

        /// <summary>
        /// The swipe is forwarded only when the point lies inside the indicator description area,
        /// and the offsets travel as a (float, float) tuple in the command parameter; with no
        /// command bound the swipe is dropped.
        /// </summary>
        public void Swiped(Point point, float offsetX, float offsetY)
        {
            if (_indicatorDescriptionRect.Contains(point))
            {
                IndicatorDescriptionSwipeCommand?.Execute((offsetX, offsetY));
            }
        }

        /// <summary>
        /// Nothing in this class calls these Raise methods, so the events fire only when outside
        /// code reports a touch.
        /// </summary>
        public void RaiseTouchDownEvent()
        {
            TouchDown?.Invoke(this, EventArgs.Empty);
        }

        public void RaiseTouchUpEvent()
        {
            TouchUp?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Clears the bindings listed here before the base disposal runs.
        /// </summary>
        public override void Dispose()
        {
            RemoveBinding(IndicatorDescriptionSwipeCommandProperty);
            RemoveBinding(IsSourceEmptyProperty);
            RemoveBinding(SplashCardViewPressedCommandProperty);
            RemoveBinding(BuysHistoryToolbarItemButtonPressedCommandProperty);
            RemoveBinding(NotificationsToolbarItemButtonPressedCommandProperty);
            base.Dispose();
        }

        private void UpdateOffsetHeightHandler(object parameter)
        {
            // The pattern needs a boxed double; a boxed int such as 48 fails it, so the handler
            // returns and no event is raised.
            if (parameter is not double tabHeight)
            {
                return;
            }

            OffsetHeightChanged?.Invoke(this, new CommonArgs<double> { Value = tabHeight });
        }

        private void AccessAreaPressedHandler(object parameter)
        {
            if (parameter is not Point point)
            {
                return;
            }

            // Checks run in this order and the first rectangle holding the point wins, so where
            // the card overlaps a toolbar item only the card command executes.
            if (_cardRect.Contains(point))
            {
                SplashCardViewPressedCommand?.Execute(null);
            }
            else if (_buysHistoryToolbarItemRect.Contains(point))
            {
                BuysHistoryToolbarItemButtonPressedCommand?.Execute(null);
            }
            else if (_notificationsToolbarItemRect.Contains(point))
            {
                NotificationsToolbarItemButtonPressedCommand?.Execute(null);
            }
            else if (_pricecheckerToolbarItemRect.Contains(point))
            {
                PricecheckerToolbarItemButtonPressedCommand?.Execute(null);
            }
        }

        private void BuysHistoryToolbarItemButton_SizeChanged(object parameter)
        {
            if (parameter is not View frame)
            {
                return;
            }

            // Bounds is stored as is, relative to the frame's parent, whereas the card and
            // indicator areas are built from offsets accumulated up the parent chain.
            _buysHistoryToolbarItemRect = frame.Bounds;
        }

        private void NotificationsToolbarItemButton_SizeChanged(object parameter)
        {
            if (parameter is not View frame)
            {
                return;
            }

            _notificationsToolbarItemRect = frame.Bounds;
        }

        private void PricecheckerToolbarItemButton_SizeChanged(object parameter)
        {
            if (parameter is not View frame)
            {
                return;
            }

            _pricecheckerToolbarItemRect = frame.Bounds;
        }

        private void IndicatorDescription_SizeChanged(object parameter)
        {
            if (parameter is not View frame)
            {
                return;
            }

            // The origin is the sum of offsets up the View chain rather than the position inside
            // the immediate parent; width and height come from the frame itself.
            var (absoluteX, absoluteY) = GetAbsolutOffset(frame);

            _indicatorDescriptionRect = new Rectangle(absoluteX, absoluteY, frame.Width, frame.Height);
        }

        private void SplashCardFrame_SizeChanged(object parameter)
        {
            if (parameter is not View splashCardFreame)
            {
                return;
            }

            var (absoluteX, absoluteY) = GetAbsolutOffset(splashCardFreame);

            // On iOS the card area is shifted up by 20 units before it is stored; other platforms
            // keep the accumulated offset unchanged.
            if (Device.RuntimePlatform == "iOS")
            {
                absoluteY -= 20;
            }

            _cardRect = new Rectangle(absoluteX, absoluteY, splashCardFreame.Width, splashCardFreame.Height);
        }

        /// <summary>
        /// Adds each View's X and Y to those of its ancestors recursively. Example: a view at (10,
        /// 5) inside a View at (0, 100) whose own parent is not a View yields (10, 105).
        /// </summary>
        private (double absoluteX, double absoluteY) GetAbsolutOffset(View view)
        {
            // Returns (0, 0) for null; the recursive calls never pass null, because the parent
            // check below filters it out.
            if (view is null)
            {
                return (0, 0);
            }

            (double X, double Y) = (view.X, view.Y);

            // Recursion stops at the first ancestor that is not a View, such as a page, or at a
            // null Parent; that ancestor's position is not added.
            if (view.Parent is not View parent)
            {
                return (X, Y);
            }

            (double X, double Y) parentOffset = GetAbsolutOffset(parent);

            return (X + parentOffset.X, Y + parentOffset.Y);
        }
    }
}
