/*
 * Holds one notification for display and loads its HTML body on demand.
 * UpdateSourceCommandHandlerAsync loads content only when none is held yet. When offline, it
 * subscribes once to connectivity changes, stores LoadContentAsync as the deferred action and
 * shows a lost-connection alert. When online, it calls LoadContentAsync straight away.
 * LoadContentAsync uses the shared _concurrentBlocker flag so that only one fetch runs at a time,
 * and it publishes the result through Source. OnNetworkConnected and Reset clear that flag first,
 * so a stale busy mark cannot turn the next load away.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Loyalty.Mobile.Exceptions;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Resources;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.Services.DTOs;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Extensions;
using Loyalty.Mobile.ViewModels.Tags;
using Loyalty.Mobile.Views.Infrastructure;
using Plugin.Connectivity.Abstractions;
using Plugin.Settings.Abstractions;
using Xamarin.Forms;

namespace Loyalty.Mobile.ViewModels
{
    public class NotificationViewModel : WebServiceViewModel
    {
        private INotificationUpdateService _notificationUpdateService;
        protected IViewNavigation _viewNavigation;

        private long _id;
        private DateTime _date;
        private bool _isSelected;
        private bool _isRead;
        private HtmlWebViewSource _source;

        public virtual long Id
        {
            get => _id;
            set => SetProperty(ref _id, value);
        }

        public DateTime Date
        {
            get => _date;
            set => SetProperty(ref _date, value);
        }

        public virtual bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                SetProperty(ref _isSelected, value);
            }
        }

        public virtual bool IsRead
        {
            get => _isRead;
            set => SetProperty(ref _isRead, value);
        }

        /// <summary>
        /// The getter returns _source passed through the div/img style-clearing extension, not the
        /// stored object itself; the setter is private, so only a successful load can change the
        /// content.
        /// </summary>
        public virtual HtmlWebViewSource Source
        {
            get
            {
                return _source.HtmlWebViewNotificationClearStyleOfDivImg();
            }
            private set
            {
                SetProperty(ref _source, value);
            }
        }

        public string Title { get; set; }

        public bool IsPermanent { get; set; } = true;

        public NotificationViewModel(ICustomerProvider customerProvider,
            IRemoteDataService remoteDataService,
            ISettings settings,
            ILoyaltyCredentialsProvider loyaltyConnectionProvider,
            INotificationUpdateService notificationUpdateService,
            IViewNavigation viewNavigation)
            : base(customerProvider, remoteDataService, settings, loyaltyConnectionProvider)
        {
            _notificationUpdateService = notificationUpdateService;
            _viewNavigation = viewNavigation;
        }

        public virtual async Task UpdateSourceCommandHandlerAsync()
        {
            // Content that has already loaded is kept, so repeated command runs do not fetch
            // again.
            if (!string.IsNullOrEmpty(Source?.Html))
            {
                return;
            }

            if (!_connectivity.IsConnected)
            {
                // The flag keeps repeated offline calls from attaching the same handler more than
                // once.
                if (!_isConnetionChangedSubscribed)
                {
                    _connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
                    _isConnetionChangedSubscribed = true;
                }

                _onConnectedDelayFunc = LoadContentAsync;

                _viewNavigation.DisplayAlert(AppResources.InternetConnectionIsLost, AppResources.InternetConnectionLostDescription, AppResources.Ok);
                return;
            }

            await LoadContentAsync().ConfigureAwait(false);
        }

        protected override void OnNetworkConnected()
        {
            // Clears the busy mark before re-running the command, so that LoadContentAsync is not
            // refused by a stale value.
            Interlocked.Exchange(ref _concurrentBlocker, 0);
            Command.Execute(default);
        }

        public override void Reset()
        {
            Interlocked.Exchange(ref _concurrentBlocker, 0);
            base.Reset();
        }

        /// <summary>
        /// Right swipe is allowed only on notifications that have been read.
        /// </summary>
        public bool GetRightSwipeAllowed()
        {
            return _isRead;
        }

        private async Task LoadContentAsync()
        {
            // Exchange returns the old value: 0 means this call now owns the fetch, and 1 means
            // another fetch is in progress, so this call returns.
            if (Interlocked.Exchange(ref _concurrentBlocker, 1) != 0)
            {
                return;
            }

            SetIsLoading(true);

            await CommonFuncExtentions.WithTryAsync(() =>
            {
                return _notificationUpdateService.UpdateContentAsync(_id);
            },
            async dto =>
            {
                // An empty or missing wrapped body counts as "no content": the user sees an alert
                // and Source keeps its previous value.
                if (string.IsNullOrEmpty(dto?.Wrapped))
                {
                    _viewNavigation.DisplayAlert(AppResources.NotificationContentSplashHeader, AppResources.NotificationContentSplashDescription, AppResources.Ok);

                    return;
                }

                Source = new HtmlWebViewSource { Html = dto.Wrapped }
                .HtmlWebViewSourceReplacementTags();
            },
            ex =>
            {
                // A user cancellation is silent. A LoyaltyException shows its own message, and any
                // other error shows the generic send-error text.
                if (ex is OperationCanceledByUserException)
                {
                    return;
                }

                string msg = AppResources.DataSendError;

                if (ex is LoyaltyException lex)
                {
                    msg = lex.Message;
                }

                _viewNavigation.DisplayAlert(AppResources.Warning, msg, AppResources.Ok);
            });

            SetIsLoading(false);

            // Released only after loading is switched off, so a new fetch cannot start while this
            // one still shows as loading.
            Interlocked.Exchange(ref _concurrentBlocker, 0);
        }
    }
}
