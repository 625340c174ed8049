/*
 * Backs a paged notification list in which items can be marked or swiped away, with a delayed
 * delete that can be undone. Pages of ten come from the notification update service.
 * InitiallyUpdateAsync, GetNextGroupCommand and PullToRefreshCommand all feed
 * UpdateWithNextGroupAsync, which appends or replaces items and counts loaded groups. Removal
 * takes items out of Notifications at once and holds them in _notificationsToDelete.
 * WaitForRestoreAsync then waits a configured number of seconds before calling the service to
 * delete them. Cancelling that wait, either through RestoreRemovedCommand or through a newer
 * removal, sends control to the exception branch; there the items are reinserted by date unless a
 * newer wait has taken over.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Linq;
using System.Collections.ObjectModel;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.ViewModels.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Plugin.Settings.Abstractions;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.Enums;
using Loyalty.Mobile.Resources;

namespace Loyalty.Mobile.ViewModels
{
    public class NotificationsViewModel : WebServiceViewModel
    {
        /// <summary>
        /// Supplies notification counts and pages, refreshes remotely, deletes by id and sets read
        /// status.
        /// </summary>
        private INotificationUpdateService _notificationUpdateService;
        /// <summary>
        /// Cancels the current undo delay. RestoreRemovedCommand cancels it to undo, and each new
        /// WaitForRestoreAsync call cancels the previous delay before replacing it.
        /// </summary>
        private CancellationTokenSource _restoreNotificationsTokenSource;
        /// <summary>
        /// Removals that are hidden from the list but not yet deleted through the service, each
        /// tagged with whether it came from a swipe or from marking.
        /// </summary>
        private List<(RemovalMode removalMode, NotificationViewModel notificationViewModel)> _notificationsToDelete = new List<(RemovalMode, NotificationViewModel)>();
        /// <summary>
        /// Zero means the next load is a first load. If the list still holds items then, they are
        /// replaced, not appended, and the splash state is re-evaluated.
        /// </summary>
        private int _groupsLoadedCount = 0;

        private ITimeProvider _timeProvider;
        /// <summary>
        /// Cancelled when a newer removal starts, so the older wait knows it was superseded and
        /// must neither restore nor delete.
        /// </summary>
        private CancellationTokenSource _restoreWaitingTokenSource;
        private bool _isMarkStatePanelVisible;
        private bool _isSuccessfullyRemovedStatePanelVisible;
        private bool _isNotificationContentVisible;
        private string _successfullyRemovedMessage;
        private NotificationViewModel _selectedNotification;
        private bool _isRefreshing;
        private int _itemsCount;

        public ObservableCollection<NotificationViewModel> Notifications { get; }

        public bool IsMarkStatePanelVisible
        {
            get => _isMarkStatePanelVisible;
            private set => SetProperty(ref _isMarkStatePanelVisible, value);
        }

        public bool IsSuccessfullyRemovedStatePanelVisible
        {
            get => _isSuccessfullyRemovedStatePanelVisible;
            private set => SetProperty(ref _isSuccessfullyRemovedStatePanelVisible, value);
        }

        public virtual bool IsNotificationContentVisible
        {
            get => _isNotificationContentVisible;
            // Hiding the content view also clears SelectedNotification. Showing it leaves the
            // selection alone.
            set
            {
                SetProperty(ref _isNotificationContentVisible, value);

                if (value == true)
                {
                    return;
                }

                SelectedNotification = null;
            }
        }

        public string UnmarkAllButtonCaption { get; }

        public string RestoreRemovedButtonCaption { get; }

        public string SwipeRightNotificationDeleteButtonCaption { get; }

        public string SuccessfullyRemovedMessage
        {
            get => _successfullyRemovedMessage;
            private set => SetProperty(ref _successfullyRemovedMessage, value);
        }

        public NotificationViewModel SelectedNotification
        {
            get => _selectedNotification;
            set => SetProperty(ref _selectedNotification, value);
        }

        public string Title { get; }

        public virtual bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        public virtual int ItemsCount
        {
            get => _itemsCount;
            set => SetProperty(ref _itemsCount, value);
        }

        #region Commands
        public ICommand RestoreRemovedCommand { get; }
        public ICommand CommitRemovingCommand { get; }
        public ICommand DeleteSwipedNotificationCommand { get; }
        public ICommand ShowNotificationContentCommand { get; }
        public ICommand MarkNotificationCommand { get; }
        public ICommand SetReadStatusCommand { get; }
        public ICommand PullToRefreshCommand { get; }
        public ICommand GetNextGroupCommand { get; }
        public ICommand UnmarkAllCommand { get; }
        #endregion

        /// <summary>
        /// Title falls back to the resource text when the customer has no mailing title. IsLoading
        /// and the loading background start on, so the overlay shows until the first group arrives.
        /// </summary>
        public NotificationsViewModel(
            ICustomerProvider customerProvider,
            IRemoteDataService remoteDataService,
            ISettings settings,
            ILoyaltyCredentialsProvider loyaltyConnectionProvider,
            INotificationUpdateService notificationUpdateService,
            ITimeProvider timeProvider)
            : base(customerProvider, remoteDataService, settings, loyaltyConnectionProvider)
        {
            _notificationUpdateService = notificationUpdateService;
            _timeProvider = timeProvider;

            Title = customerProvider.MailingTitle ?? AppResources.NotificationViewTitle;

            UnmarkAllButtonCaption = AppResources.Undo;
            RestoreRemovedButtonCaption = AppResources.Cancel.ToUpperInvariant();
            SwipeRightNotificationDeleteButtonCaption = AppResources.RightSwipeButtonCaption;

            Notifications = new ObservableCollection<NotificationViewModel>();
            Notifications.CollectionChanged += Notifications_CollectionChanged;

            MarkNotificationCommand = new Command(MarkNotificationCommandHandler);
            UnmarkAllCommand = new Command(UnmarkAllCommandHandler);
            CommitRemovingCommand = new Command(async x => await CommitRemovingCommandHandlerAsync(x).ConfigureAwait(false));
            // Cancelling this token makes the pending Task.Delay in WaitForRestoreAsync throw, and
            // its exception handler puts the removed items back.
            RestoreRemovedCommand = new Command(() => _restoreNotificationsTokenSource.Cancel());
            DeleteSwipedNotificationCommand = new Command(async x => await DeleteSwipedNotificationCommandHandlerAsync(x).ConfigureAwait(false));
            ShowNotificationContentCommand = new Command(async x => await ShowNotificationContentCommandAsync(x).ConfigureAwait(false));
            SetReadStatusCommand = new Command(async x => await SetReadStatusCommandHandlerAsync(x).ConfigureAwait(false));
            PullToRefreshCommand = new Command(async x => await PullToRefreshCommandHandlerAsync(x).ConfigureAwait(false));
            GetNextGroupCommand = new Command(async x => await GetNextGroupCommandHandlerAsync(x));

            IsLoading = true;
            IsLoadingBackgroundVisible = true;
        }

        /// <summary>
        /// Waits 700 ms, runs a remote update with any failure caught, then loads the first group
        /// from the service.
        /// </summary>
        public virtual async Task InitiallyUpdateAsync()
        {
            await Task.Delay(700);

            await CommonFuncExtentions.WithTryAsync(() => _notificationUpdateService.UpdateRemotelyAsync());

            await UpdateWithNextGroupAsync().ConfigureAwait(false);
        }

        public override void Reset()
        {
            base.Reset();

            // Atomically sets the inherited _concurrentBlocker back to 0 after the base reset.
            Interlocked.Exchange(ref _concurrentBlocker, 0);
        }

        /// <summary>
        /// Queues a swiped item as a Swiping removal. TryRemoveNotificationsAsync then hides it
        /// together with any marked items.
        /// </summary>
        protected virtual Task DeleteSwipedNotificationCommandHandlerAsync(object parameter)
        {
            NotificationViewModel notification = parameter as NotificationViewModel;

            if (notification == null || Notifications == null)
            {
                return Task.CompletedTask;
            }

            _notificationsToDelete.Add((RemovalMode.Swiping, notification));

            return TryRemoveNotificationsAsync();
        }

        /// <summary>
        /// Toggles the item's mark and then checks whether any item is still marked. The mark panel
        /// stays visible only while at least one is.
        /// </summary>
        protected virtual void MarkNotificationCommandHandler(object parameter)
        {
            NotificationViewModel notification = parameter as NotificationViewModel;

            if (notification == null || Notifications == null)
            {
                return;
            }

            notification.IsSelected = !notification.IsSelected;

            bool areThereSelectedNotifications = notification.IsSelected;

            // The lambda's return only skips the current element; once a selected item is found,
            // the flag stays true for the rest of the scan.
            Notifications.ForEach(x =>
            {
                if (areThereSelectedNotifications || !x.IsSelected)
                {
                    return;
                }

                areThereSelectedNotifications = true;
            });

            IsMarkStatePanelVisible = areThereSelectedNotifications;
        }

        /// <summary>
        /// The item is selected and the content view shown before its source is refreshed. After
        /// that it is marked read, which does nothing if it is already read.
        /// </summary>
        protected virtual async Task ShowNotificationContentCommandAsync(object parameter)
        {
            NotificationViewModel notification = parameter as NotificationViewModel;

            if (notification == null)
            {
                return;
            }

            SelectedNotification = notification;
            IsNotificationContentVisible = true;

            await notification.UpdateSourceCommandHandlerAsync();

            await SetReadStatusCommandHandlerAsync(notification).ConfigureAwait(false);
        }


        /// <summary>
        /// Hides the mark panel first. The removal below also hides it through the
        /// collection-changed handler.
        /// </summary>
        protected virtual Task CommitRemovingCommandHandlerAsync(object parameter)
        {
            IsMarkStatePanelVisible = false;
            return TryRemoveNotificationsAsync();
        }

        /// <summary>
        /// Counts the remaining items before anything is removed. It then moves marked items into
        /// the pending list, hides every pending item, shows the "removed" panel and starts a fresh
        /// undo wait. The returned bool comes from WaitForRestoreAsync.
        /// </summary>
        private Task<bool> TryRemoveNotificationsAsync()
        {
            var markedNotifications = Notifications.Where(x => x.IsSelected).ToList();

            // Subtracts pending entries still in the list, such as a swipe just queued, so they
            // are not counted twice. Example: 10 items, 2 marked and 1 swiped gives 10 − 2 − 1 =
            // 7.
            ItemsCount = Notifications.Count - markedNotifications.Count - _notificationsToDelete.Count(x => Notifications.Contains(x.notificationViewModel));

            _notificationsToDelete.AddRange(markedNotifications.Select(x => (RemovalMode.Selection, x)));

            // Each Remove raises CollectionChanged, which hides the mark panel. Marked items keep
            // IsSelected = true, so they come back still marked if restored.
            _notificationsToDelete.ForEach(x => Notifications.Remove(x.notificationViewModel));

            // Uses the plural text when more than one entry is pending, including entries carried
            // over from an earlier removal that has not finished.
            SuccessfullyRemovedMessage =
                _notificationsToDelete.Count > 1
                ? AppResources.NotificationsAreDeleted
                : AppResources.NotificationIsDeleted;

            SetSplash();

            IsSuccessfullyRemovedStatePanelVisible = true;

            // Flags any older wait as superseded before starting a new one. The new wait then
            // covers every pending entry.
            _restoreWaitingTokenSource?.Cancel();
            _restoreWaitingTokenSource = new CancellationTokenSource();

            return WaitForRestoreAsync(_restoreWaitingTokenSource.Token);
        }

        /// <summary>
        /// Returns true when the delay completes and the deletion is sent, or when this wait was
        /// superseded. It returns false when the user restored the items.
        /// </summary>
        private async Task<bool> WaitForRestoreAsync(CancellationToken restoreWaitingCancellationToken)
        {
            bool isSuccessfullyCompleted = true;

            _restoreNotificationsTokenSource?.Cancel();
            _restoreNotificationsTokenSource = new CancellationTokenSource();

            await CommonFuncExtentions.WithTryAsync(
                () => Task.Delay(TimeSpan.FromSeconds(_timeProvider.WaitForNotificationsRestoreDelaySec), _restoreNotificationsTokenSource.Token),
                async () =>
                {
                    // A superseded wait leaves the pending entries for the newer wait.
                    if (restoreWaitingCancellationToken.IsCancellationRequested == true)
                    {
                        return;
                    }

                    // Only entries no longer shown in the list are sent for deletion.
                    var notificationsToRemove = _notificationsToDelete.Where(x => !Notifications.Contains(x.notificationViewModel)).ToList();

                    await _notificationUpdateService.DeleteWithIdAsync(notificationsToRemove.Select(x => x.notificationViewModel.Id).ToList());

                    // Removes only the entries just deleted, so anything queued meanwhile stays
                    // pending.
                    notificationsToRemove.ForEach(x => _notificationsToDelete.Remove(x));

                    IsSuccessfullyRemovedStatePanelVisible = false;
                },
                ex =>
                {
                    // The newer removal cancelled this delay, so nothing is restored. The result
                    // still counts as success.
                    if (restoreWaitingCancellationToken.IsCancellationRequested == true)
                    {
                        isSuccessfullyCompleted = true;

                        return;
                    }

                    isSuccessfullyCompleted = false;

                    // Computed before the reinsertion, which adds the pending count back to the
                    // visible count.
                    ItemsCount = Notifications.Count + _notificationsToDelete.Count;
                    _notificationsToDelete.ForEach(x =>
                    {
                        // The index is the number of newer items, which keeps the list
                        // newest-first. With visible dates 5, 3 and 1, an item dated 4 goes in at
                        // index 1.
                        var targetIndex = Notifications.Count(y => y.Date > x.notificationViewModel.Date);
                        Notifications.Insert(targetIndex, x.notificationViewModel);
                    });

                    SetSplash();

                    IsSuccessfullyRemovedStatePanelVisible = false;
                    // Inserts raise Add, not Remove, so the panel stays visible when restored
                    // items include marked ones.
                    IsMarkStatePanelVisible = _notificationsToDelete.Any(x => x.removalMode == RemovalMode.Selection);

                    _notificationsToDelete.Clear();
                });

            return isSuccessfullyCompleted;
        }

        /// <summary>
        /// Skips items already read. IsRead is set only after the service call succeeds.
        /// </summary>
        protected virtual async Task SetReadStatusCommandHandlerAsync(object parameter)
        {
            NotificationViewModel notification = parameter as NotificationViewModel;

            if (notification == null || notification.IsRead == true)
            {
                return;
            }

            await CommonFuncExtentions.WithTryAsync(
                () => _notificationUpdateService.SetNotificationReadStatusAsync(notification.Id, true, false),
                () => notification.IsRead = true).ConfigureAwait(false);
        }

        protected override void SetIsLoading(bool isLoading)
        {
            base.SetIsLoading(isLoading);

            // The full-screen background and title show only while loading into an empty list.
            // Loading later pages or refreshing over existing items keeps the list visible.
            IsLoadingIndicatorTitleVisible = IsLoadingBackgroundVisible = (isLoading == true) && (Notifications == null || Notifications.Count == 0);
        }

        /// <summary>
        /// Shows the empty-state splash when there are no items. Otherwise it hides the splash.
        /// </summary>
        protected void SetSplash()
        {
            if (Notifications == null || Notifications.Any() == false)
            {
                SetSplash(
                    AppResources.NotificationSplashHeader,
                    AppResources.NotificationSplashDescription);

                return;
            }

            IsSplashVisible = false;
        }

        protected virtual Task GetNextGroupCommandHandlerAsync(object parameter) => UpdateWithNextGroupAsync();

        private async Task UpdateWithNextGroupAsync(bool setIsLoading = true)
        {
            // The service's total count decides whether to show the splash and whether more pages
            // remain.
            int itemsCount = await _notificationUpdateService.GetAllNotificationCountAsync();

            if (itemsCount == 0)
            {
                SetIsLoading(false);
                SetSplash();
                return;
            }

            // Every item is already shown or pending deletion. With 25 items and 25 held, 25 <= 25,
            // so nothing more is fetched.
            if (_groupsLoadedCount > 0 && itemsCount <= Notifications.Count + _notificationsToDelete.Count)
            {
                return;
            }

            if (setIsLoading == true)
            {
                SetIsLoading(true);
            }

            // Later pages are loaded after a 500 ms delay. The first page loads without one.
            if (_groupsLoadedCount > 0)
            {
                await Task.Delay(500);
            }

            // After a pull-to-refresh, _groupsLoadedCount is 0 while old items are still shown.
            // The first page is then fetched from offset 0 and replaces the list. Otherwise the
            // offset is the current count; with 10 shown, the request is items 10–19.
            bool shouldClearNotifications = _groupsLoadedCount == 0 && Notifications.Count > 0;

            var notifications = await _notificationUpdateService.GetGroupDescAsync(
                shouldClearNotifications ? 0 : Notifications.Count(),
                10);

            var notificationsList = notifications as List<NotificationViewModel> ?? notifications.ToList();

            // Adds to the running total, which the pull-to-refresh handler resets to 0.
            ItemsCount += notificationsList.Count();

            if (shouldClearNotifications == true)
            {
                Notifications.Clear();
            }

            notificationsList.ForEach(Notifications.Add);

            SetIsLoading(false);

            // Only the first group can change the list between empty and non-empty here, so only
            // it updates the splash.
            if (_groupsLoadedCount == 0)
            {
                SetSplash();
            }

            _groupsLoadedCount++;
        }

        /// <summary>
        /// Resets paging so the next load replaces the list. The spinner-driven refresh passes
        /// setIsLoading false, so no loading overlay is shown; IsRefreshing is cleared after the
        /// attempt.
        /// </summary>
        protected virtual async Task PullToRefreshCommandHandlerAsync(object parameter)
        {
            IsRefreshing = true;

            _groupsLoadedCount = 0;
            ItemsCount = 0;

            await CommonFuncExtentions.WithTryAsync(
                () => _notificationUpdateService.UpdateRemotelyAsync(),
                () => UpdateWithNextGroupAsync(false));

            IsRefreshing = false;
        }

        private void UnmarkAllCommandHandler(object parameter) => UnmarkAllNotifications();

        /// <summary>
        /// Clears every mark and drops the matching entries from the pending list so they are not
        /// deleted later.
        /// </summary>
        private void UnmarkAllNotifications()
        {
            IsMarkStatePanelVisible = false;

            var unmarkNotifications = Notifications.Where(x => x.IsSelected).ToList();
            unmarkNotifications.ForEach(x => x.IsSelected = false);

            _notificationsToDelete.RemoveAll(x => unmarkNotifications.Contains(x.notificationViewModel));
        }

        /// <summary>
        /// Any removal or clearing of the list hides the mark panel, including removals made by a
        /// swipe.
        /// </summary>
        private void Notifications_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action.Equals(NotifyCollectionChangedAction.Remove) == true || e.Action.Equals(NotifyCollectionChangedAction.Reset) == true)
            {
                IsMarkStatePanelVisible = false;
            }
        }
    }
}
