/*
 * Hosts the notifications list and connects it to the view model. The constructor binds the
 * content-visibility flag and three commands to the view model, and links two colors to dynamic
 * resources. On the root grid's first size change it records the list height and adds a tinted
 * overlay grid. It then adds content built from a resource template, with a short delay before
 * each step. Changes to the visibility flag fade that overlay in or out, and tapping the overlay
 * clears the flag. Swipe and tap handlers call the bound commands and close the last item swiped
 * left; Dispose removes gestures, triggers, bindings and disposable children.
 */
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.Views.Extensions;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Loyalty.Mobile.Views.CustomViews;
using Loyalty.Mobile.Views.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationsView : DisposableView
    {
        #region Private fields

        /// <summary>
        /// Tinted overlay created in RootGrid_SizeChanged; it stays null until the root grid first
        /// changes size, and the visibility callback and Dispose both work through it.
        /// </summary>
        private MotionActionGrid _tonedBackgroundGrid;
        /// <summary>
        /// Content created from the "NotificationContentTemplate" resource; it stays null if that
        /// resource is missing or is not a DataTemplate.
        /// </summary>
        private View _notificationContentView;
        /// <summary>
        /// Swipe view of the last item swiped Left; it is closed when a different item is swiped
        /// Left or when an item is marked by tap.
        /// </summary>
        private SwipeView _lastLeftSwipedNotificationSwipeView;

        #endregion Private fields

        #region Public properties

        public Xamarin.Forms.ListView MainListView => NotificationsListView;

        #region Bindable properties

        public Color DynamicTonnedBackgroundColor
        {
            get => (Color)GetValue(DynamicTonnedBackgroundColorProperty);
            set => SetValue(DynamicTonnedBackgroundColorProperty, value);
        }

        public Color NotificationMarkupColor
        {
            get => (Color)GetValue(NotificationMarkupColorProperty);
            set => SetValue(NotificationMarkupColorProperty, value);
        }

        /// <summary>
        /// Property-changed callback for IsNotificationContentVisible; it ignores any other
        /// bindable type and any value that is not a bool.
        /// </summary>
        private static void IsNotificationContentVisiblePropertyChanged(BindableObject bindable, object oldValue,
            object newValue)
        {
            var view = bindable as NotificationsView;

            if (view is null || !(newValue is bool isNotificationContentVisibleValue))
            {
                return;
            }

            if (isNotificationContentVisibleValue)
            {
                // The overlay is made visible before its fade-in starts, so the animation from 0
                // to 0.5 can be seen.
                view._tonedBackgroundGrid.IsVisible = true;
                view._tonedBackgroundGrid.ShiftOpacityTo(0, 0.5, 1, x => view._tonedBackgroundGrid.Opacity = x, 250);
            }
            else
            {
                // Fading out runs from 0.5 back to 0 and hides the overlay only in the finished
                // callback, so it stays visible until the fade ends.
                view._tonedBackgroundGrid.ShiftOpacityTo(0.5, 0, 1, x => view._tonedBackgroundGrid.Opacity = x, 250,
                    finished: () => { view._tonedBackgroundGrid.IsVisible = false; });
            }
        }

        public bool IsNotificationContentVisible
        {
            get => (bool)GetValue(IsNotificationContentVisibleProperty);
            set => SetValue(IsNotificationContentVisibleProperty, value);
        }

        public double WorkAreaHeight
        {
            get => (double)GetValue(WorkAreaHeightProperty);
            set => SetValue(WorkAreaHeightProperty, value);
        }

        public ICommand UnmarkAllNotificationsCommand
        {
            get => (ICommand)GetValue(UnmarkAllNotificationsCommandProperty);
            set => SetValue(UnmarkAllNotificationsCommandProperty, value);
        }

        public ICommand MarkNotificationCommand
        {
            get => (ICommand)GetValue(MarkNotificationCommandProperty);
            set => SetValue(MarkNotificationCommandProperty, value);
        }

        public ICommand SetReadStatusCommand
        {
            get => (ICommand)GetValue(SetReadStatusCommandProperty);
            set => SetValue(SetReadStatusCommandProperty, value);
        }

        #endregion Bindable properties

        #endregion Public properties

        #region Constructors

        public NotificationsView() : base()
        {
            // TwoWay so that clearing the flag here, as a tap on the overlay does, is written back
            // to the view model.
            SetBinding(IsNotificationContentVisibleProperty, new Binding(nameof(NotificationsViewModel.IsNotificationContentVisible), BindingMode.TwoWay));
            SetDynamicResource(DynamicTonnedBackgroundColorProperty, "TonnedBackgroundColor");
            SetDynamicResource(NotificationMarkupColorProperty, nameof(NotificationMarkupColor));
            // OneTime bindings take each command from the binding context without tracking later
            // property changes.
            SetBinding(UnmarkAllNotificationsCommandProperty, new Binding(nameof(NotificationsViewModel.UnmarkAllCommand), BindingMode.OneTime));
            SetBinding(MarkNotificationCommandProperty, new Binding(nameof(NotificationsViewModel.MarkNotificationCommand), BindingMode.OneTime));
            SetBinding(SetReadStatusCommandProperty, new Binding(nameof(NotificationsViewModel.SetReadStatusCommand), BindingMode.OneTime));

            InitializeComponent();

            // The handler detaches itself on its first call, so the overlay and content are built
            // only once.
            RootGrid.SizeChanged += RootGrid_SizeChanged;
        }

        #endregion Constructors

        #region Event handlers

        private async void RootGrid_SizeChanged(object sender, EventArgs e)
        {
            RootGrid.SizeChanged -= RootGrid_SizeChanged;

            // The list's measured height at first layout becomes WorkAreaHeight.
            SetValue(WorkAreaHeightProperty, NotificationsListView.Height); //setting a using height.

            //creating a dynamically grid based on the RootGrid.
            await Task.Delay(1);

            // The overlay starts hidden; only the IsNotificationContentVisible callback shows it.
            _tonedBackgroundGrid =
                new MotionActionGrid()
                    {
                        IsVisible = false
                    };
            // The source is this view, so the overlay's color follows the TonnedBackgroundColor
            // dynamic resource through DynamicTonnedBackgroundColor.
            _tonedBackgroundGrid.SetBinding(BackgroundColorProperty,
                new Binding(nameof(DynamicTonnedBackgroundColor), BindingMode.OneWay, source: this));

            _tonedBackgroundGrid.Effects.Add(new TapEffect());
            _tonedBackgroundGrid.OnPress += TonedBackgroundVGrid_OnPress;
            // Grid children added later are drawn above earlier ones, so the overlay covers the
            // existing page content, and the template content added next sits above the overlay.
            RootGrid.Children.Add(_tonedBackgroundGrid);

            await Task.Delay(1);
            // If the resource is absent or has another type, no content view is added.
            if (Resources["NotificationContentTemplate"] is DataTemplate notificationContentTemplate)
            {
                _notificationContentView = notificationContentTemplate.CreateContent() as View;
                RootGrid.Children.Add(_notificationContentView);
            }
        }

        private void TonedBackgroundVGrid_OnPress(object sender, EventArgs e)
        {
            // Clears the flag, which starts the fade-out and, through the TwoWay binding, updates
            // the view model.
            SetValue(IsNotificationContentVisibleProperty, false);
        }

        public override void Dispose()
        {
            MarkUpStackLayout.GestureRecognizers.Clear();
            MarkUpStackLayout.Triggers.Clear();

            CommitRemovingStackLayout.GestureRecognizers.Clear();
            CommitRemovingStackLayout.Triggers.Clear();

            UnmarkAllStackLayout.GestureRecognizers.Clear();
            UnmarkAllStackLayout.Triggers.Clear();

            NotificationsListView.Behaviors.Clear();

            RestoreAllFlyoutView.Dispose();

            RestoreAllStackLayout.GestureRecognizers.Clear();
            RestoreAllStackLayout.Triggers.Clear();

            ModernEmptySplashView.Triggers.Clear();
            ModernEmptySplashView.Dispose();

            // The overlay is null if the root grid never changed size.
            if (_tonedBackgroundGrid != null)
            {
                _tonedBackgroundGrid.RemoveBinding(BackgroundColorProperty);
                _tonedBackgroundGrid.Effects.Clear();

                _tonedBackgroundGrid.OnPress -= TonedBackgroundVGrid_OnPress;
            }

            // Set to false while the binding still exists, so the view model receives the closed
            // state before the binding is removed.
            SetValue(IsNotificationContentVisibleProperty, false);
            RemoveBinding(DynamicTonnedBackgroundColorProperty);
            RemoveBinding(NotificationMarkupColorProperty);
            RemoveBinding(IsNotificationContentVisibleProperty);
            RemoveBinding(WorkAreaHeightProperty);
            RemoveBinding(UnmarkAllNotificationsCommandProperty);
            RemoveBinding(MarkNotificationCommandProperty);

            // Detached again in case the first size change never came and the handler is still
            // attached.
            RootGrid.SizeChanged -= RootGrid_SizeChanged;

            // ToList takes a snapshot of the children, then each child that implements IDisposable
            // is disposed.
            RootGrid.Children.ToList().ForEach(x =>
            {
                if (x is IDisposable disposableItem)
                {
                    disposableItem.Dispose();
                }
            });

            if (_notificationContentView is DisposableView notificationContentview)
            {
                notificationContentview.Dispose();
            }

            // The base class is disposed last, after this view's own cleanup.
            base.Dispose();
        }

        /// <summary>
        /// Any direction other than Left toggles read status for that item and closes the swipe at
        /// once.
        /// </summary>
        private void SwipeView_SwipeEnded(object sender, SwipeEndedEventArgs e)
        {
            // Only events raised by a SwipeView are handled.
            if (!(sender is SwipeView swipeView))
            { 
                return;
            }
            
            if (!e.SwipeDirection.Equals(SwipeDirection.Left))
            {
                SetReadStatusCommand?.Execute(swipeView.BindingContext);
                swipeView.Close();
                return;
            }

            // Closes the previously swiped item unless the same item is swiped again.
            if (_lastLeftSwipedNotificationSwipeView != sender)
            {
                _lastLeftSwipedNotificationSwipeView?.Close();
            }

            // Starting a selection with a Left swipe first clears every existing mark.
            UnmarkAllNotificationsCommand?.Execute(null);
            // Remembers this item so the next Left swipe or mark tap can close it.
            _lastLeftSwipedNotificationSwipeView = swipeView;
        }

        /// <summary>
        /// The tap parameter is passed to MarkNotificationCommand; events that are not
        /// TappedEventArgs are ignored.
        /// </summary>
        private void MarkPancakeViewGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            if (!(e is TappedEventArgs tappedEventArgs))
            {
                return;
            }

            // Marking by tap closes any swipe view left open by a Left swipe.
            _lastLeftSwipedNotificationSwipeView?.Close();
            MarkNotificationCommand?.Execute(tappedEventArgs.Parameter);
        }
        #endregion Events handler
    }
}
