/*
 * Code-behind for a wish list screen that passes item gestures to view-model commands. The command
 * properties are bound one time, through the binding context's AssociatedViewModel, and each
 * handler passes the tapped, swiped or edited item's BindingContext to the matching command.
 * Committing a title and adding an item hand the command a TaskCompletionSource and wait for it to
 * complete with an item, then scroll the list to that item. Two fields hold state across handlers:
 * the last entry to be focused and the swipe view left open by a left swipe. Dispose removes
 * bindings and disposes child views before the base disposal.
 */
using Loyalty.Mobile.ViewModels.Args;
using Loyalty.Mobile.Views.Args;
using Loyalty.Mobile.Views.CustomViews;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class WishListView : DisposableView
    {
        /// <summary>
        /// Command properties default to null, and every handler calls them with ?., so an unbound
        /// command makes its gesture do nothing.
        /// </summary>
        public static readonly BindableProperty GetItemCommandProperty =
            BindableProperty.Create(nameof(GetItemCommand), typeof(ICommand), typeof(WishListView));
        public static readonly BindableProperty CommitItemCommandProperty =
            BindableProperty.Create(nameof(CommitItemCommand), typeof(ICommand), typeof(WishListView));
        public static readonly BindableProperty RemoveCommitedItemCommandProperty =
            BindableProperty.Create(nameof(RemoveCommitedItemCommand), typeof(ICommand), typeof(WishListView));
        public static readonly BindableProperty RemoveUncommitedItemCommandProperty =
            BindableProperty.Create(nameof(RemoveUncommitedItemCommand), typeof(ICommand), typeof(WishListView));
        public static readonly BindableProperty IncreaseQuantityCommandProperty =
            BindableProperty.Create(nameof(IncreaseQuantityCommand), typeof(ICommand), typeof(WishListView));
        public static readonly BindableProperty DecreaseQuantityCommandProperty =
            BindableProperty.Create(nameof(DecreaseQuantityCommand), typeof(ICommand), typeof(WishListView));
        public static readonly BindableProperty AddItemCommandProperty =
           BindableProperty.Create(nameof(AddItemCommand), typeof(ICommand), typeof(WishListView));
        /// <summary>
        /// Defaults to true; the constructor sets no binding for it.
        /// </summary>
        public static readonly BindableProperty ScrollableContentEnabledProperty =
            BindableProperty.Create(nameof(ScrollableContentEnabled), typeof(bool), typeof(WishListView), true);

        public ICommand GetItemCommand
        {
            get => (ICommand)GetValue(GetItemCommandProperty);
            set => SetValue(GetItemCommandProperty, value);
        }
        public ICommand CommitItemCommand
        {
            get => (ICommand)GetValue(CommitItemCommandProperty);
            set => SetValue(CommitItemCommandProperty, value);
        }
        public ICommand RemoveCommitedItemCommand
        {
            get => (ICommand)GetValue(RemoveCommitedItemCommandProperty);
            set => SetValue(RemoveCommitedItemCommandProperty, value);
        }
        public ICommand RemoveUncommitedItemCommand
        {
            get => (ICommand)GetValue(RemoveUncommitedItemCommandProperty);
            set => SetValue(RemoveUncommitedItemCommandProperty, value);
        }
        public ICommand IncreaseQuantityCommand
        {
            get => (ICommand)GetValue(IncreaseQuantityCommandProperty);
            set => SetValue(IncreaseQuantityCommandProperty, value);
        }
        public ICommand DecreaseQuantityCommand
        {
            get => (ICommand)GetValue(DecreaseQuantityCommandProperty);
            set => SetValue(DecreaseQuantityCommandProperty, value);
        }
        public ICommand AddItemCommand
        {
            get => (ICommand)GetValue(AddItemCommandProperty);
            set => SetValue(AddItemCommandProperty, value);
        }
        public bool ScrollableContentEnabled
        {
            get => (bool)GetValue(ScrollableContentEnabledProperty);
            set => SetValue(ScrollableContentEnabledProperty, value);
        }

        /// <summary>
        /// The one swipe view left open by a left swipe; when another row is swiped left, this one
        /// is closed first, so at most one stays open.
        /// </summary>
        private SwipeView _lastLeftSwipedNotificationSwipeView;
        /// <summary>
        /// The entry that last changed size; quantity presses and background taps unfocus it so an
        /// edit in progress ends before anything else happens.
        /// </summary>
        private Entry _entry;

        public WishListView()
        {
            // OneTime means each command is read once when the path resolves, so replacing a
            // command on the view model later does not reach this view.
            SetBinding(GetItemCommandProperty, new Binding("AssociatedViewModel.GetItemCommand", BindingMode.OneTime));
            SetBinding(CommitItemCommandProperty, new Binding("AssociatedViewModel.CommitItemCommand", BindingMode.OneTime));
            SetBinding(RemoveCommitedItemCommandProperty, new Binding("AssociatedViewModel.RemoveCommitedItemCommand", BindingMode.OneTime));
            SetBinding(RemoveUncommitedItemCommandProperty, new Binding("AssociatedViewModel.RemoveUncommitedItemCommand", BindingMode.OneTime));
            SetBinding(IncreaseQuantityCommandProperty, new Binding("AssociatedViewModel.IncreaseQuantityCommand", BindingMode.OneTime));
            SetBinding(DecreaseQuantityCommandProperty, new Binding("AssociatedViewModel.DecreaseQuantityCommand", BindingMode.OneTime));
            SetBinding(AddItemCommandProperty, new Binding("AssociatedViewModel.AddItemCommand", BindingMode.OneTime));

            InitializeComponent();
        }

        private async void ItemNameEntry_Unfocused(object sender, FocusEventArgs e)
        {
            if (!(sender is Entry entry))
                return;

            // The ?. turns null text into null, and null or whitespace-only text such as "   "
            // counts as empty, so the uncommitted item is removed instead of committed.
            if (String.IsNullOrEmpty(entry.Text?.Trim()))
            {
                RemoveUncommitedItemCommand?.Execute(entry.BindingContext);
                return;
            }

            // Title keeps the untrimmed text, so " Milk " is passed with its spaces.
            WishItemCommitedEventArgs eventArgs = new WishItemCommitedEventArgs()
            {
                UncommitedItem = entry.BindingContext,
                Title = entry.Text,
                CommitedItemSource = new TaskCompletionSource<object>()
            };
            CommitItemCommand?.Execute(eventArgs);

            // Waits until the command completes CommitedItemSource; the result is the item to
            // scroll to.
            var item = await eventArgs.CommitedItemSource.Task;
            CollectionView.ScrollTo(item);
        }
        private void SwipeView_SwipeEnded(object sender, SwipeEndedEventArgs e)
        {
            if (!(sender is CustomSwipeView swipeView))
                return;

            // A swipe released without opening is closed with animation.
            if (!e.IsOpen)
            {
                swipeView.Close(true);
                return;
            }

            //Right swipe view
            if (e.SwipeDirection.Equals(SwipeDirection.Right))
            {
                // A right swipe only runs GetItemCommand when the row was shifted fully right;
                // either way the row closes, so right swipes never stay open.
                if (swipeView.IsCompletelyRightShifted)
                {
                    GetItemCommand?.Execute(swipeView.BindingContext);
                }
                swipeView.Close(true);
                return;
            }

            //Left swipe view
            if (_lastLeftSwipedNotificationSwipeView != sender)
            {
                _lastLeftSwipedNotificationSwipeView?.Close(true);
            }
            _lastLeftSwipedNotificationSwipeView = swipeView;
        }
        private void IncreaseQuantity_OnPress(object sender, EventArgs e)
        {
            if (!(sender is View view))
                return;

            // Unfocusing first lets the entry's unfocus handling run before the quantity changes.
            _entry?.Unfocus();
            IncreaseQuantityCommand?.Execute(view.BindingContext);
        }
        private void DecreaseQuantity_OnPress(object sender, EventArgs e)
        {
            if (!(sender is View view))
                return;

            _entry?.Unfocus();
            DecreaseQuantityCommand?.Execute(view.BindingContext);
        }
        /// <summary>
        /// The command receives the completion source and is expected to complete it with the new
        /// item; the list then scrolls to that item.
        /// </summary>
        private async void AddButton_Tapped(object sender, ObjectSelectedEventArgs e)
        {
            var addItemRequestCompletionSource = new TaskCompletionSource<object>();
            AddItemCommand?.Execute(addItemRequestCompletionSource);
            var item = await addItemRequestCompletionSource.Task;
            CollectionView.ScrollTo(item);
        }
        /// <summary>
        /// Every size change of the entry stores it as the current entry and gives it focus.
        /// </summary>
        private void NonBorderedEntry_SizeChanged(object sender, EventArgs e)
        {
            if (!(sender is Entry entry))
                return;

            _entry = entry;
            _entry.Focus();
        }
        /// <summary>
        /// A tap on the surrounding area only unfocuses the current entry; if no entry has changed
        /// size yet, it does nothing.
        /// </summary>
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            _entry?.Unfocus();
        }
        /// <summary>
        /// Triggers on ModernEmptySplashView are cleared before it is disposed, and base.Dispose
        /// runs last, after the child views are disposed.
        /// </summary>
        public override void Dispose()
        {
            RemoveBinding(GetItemCommandProperty);
            RemoveBinding(CommitItemCommandProperty);
            RemoveBinding(RemoveCommitedItemCommandProperty);
            RemoveBinding(RemoveUncommitedItemCommandProperty);
            RemoveBinding(IncreaseQuantityCommandProperty);
            RemoveBinding(DecreaseQuantityCommandProperty);
            ModernEmptySplashView.Triggers.Clear();
            ModernEmptySplashView.Dispose();
            AddButton.Dispose();
            base.Dispose();
        }
    }
}
