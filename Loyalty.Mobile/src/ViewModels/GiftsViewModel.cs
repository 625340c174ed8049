/*
 * View model that shows gift content as HTML in a web view and switches to a splash when the
 * device is offline or the content is empty. InitiallyUpdateAsync loads content from
 * GiftsUpdateService once and then subscribes to its GiftsAreUpdated event, which later feeds new
 * HTML through ApplySourceContent. Pull-to-refresh and network reconnection both go through
 * UpdateAsync, which either defers work until the network returns or runs a remote update. That
 * update is guarded by the shared _concurrentBlocker flag so only one runs at a time.
 */
namespace Loyalty.Mobile.ViewModels
{
    using Loyalty.Mobile.Exceptions;
    using Loyalty.Mobile.Resources;
    using Loyalty.Mobile.Providers;
    using Loyalty.Mobile.Services;
    using Loyalty.Mobile.Services.Abstract;
    using Loyalty.Mobile.ViewModels.Abstract;
    using Loyalty.Mobile.ViewModels.Args;
    using Loyalty.Mobile.ViewModels.Extensions;
    using Loyalty.Mobile.ViewModels.Tags;
    using Loyalty.Mobile.Views.Infrastructure;
    using Plugin.Settings.Abstractions;
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Xamarin.Forms;

    public class GiftsViewModel : WebServiceViewModel
    {
        #region Fields
        private GiftsUpdateService _giftsUpdateService;
        /// <summary>
        /// Makes InitiallyUpdateAsync a one-shot call; it is set before any await, so a second call
        /// made while the first is still loading also returns at once.
        /// </summary>
        private bool _isInitiallyUpdated;
        private IViewNavigation _viewNavigation;
        private HtmlWebViewSource _source;
        private bool _isRefreshing;
        #endregion Fields

        #region Properties
        public virtual HtmlWebViewSource Source
        {
            get => _source;
            private set => SetProperty(ref _source, value);
        }

        public virtual bool IsRefreshing
        {
            get => _isRefreshing;
            private set => SetProperty(ref _isRefreshing, value);
        }

        public ICommand PullToRefreshCommand { get; set; }
        #endregion Properties

        #region .ctor
        public GiftsViewModel(
            ICustomerProvider customerProvider,
            IRemoteDataService remoteDataService,
            ISettings settings,
            ILoyaltyCredentialsProvider connectionProvider,
            GiftsUpdateService giftsUpdateService,
            IViewNavigation viewNavigation)
            : base(customerProvider, remoteDataService, settings, connectionProvider)
        {
            _giftsUpdateService = giftsUpdateService;
            _viewNavigation = viewNavigation;

            PullToRefreshCommand = new Command(async async => await PullToRefreshCommandHandler());
        }
        #endregion .ctor

        #region Private
        private void GiftsUpdateService_GiftsAreUpdated(object sender, System.EventArgs e)
        {
            // Events carrying any other argument type are ignored, so Source changes only when new
            // content text is supplied.
            if (e is not GiftContentUpdatedEventArgs giftsUpdatedEventArgs)
                return;
            ApplySourceContent(giftsUpdatedEventArgs.Content);
        }

        private void ApplySourceContent(string content)
        {
            // The HTML is passed through HtmlWebViewGiftsClearStyleOfDivImg before display, and
            // DefineViewMode then decides between the web view and the splash.
            Source = new HtmlWebViewSource { Html = content }.HtmlWebViewGiftsClearStyleOfDivImg();
            DefineViewMode();
        }

        private async Task UpdateAsync()
        {
            // When offline, the connectivity handler is attached only once, and the locked update
            // is stored in _onConnectedDelayFunc to be run when the connection returns.
            if (!_connectivity.IsConnected)
            {
                if (!_isConnetionChangedSubscribed)
                {
                    _connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
                    _isConnetionChangedSubscribed = true;
                }
                _onConnectedDelayFunc = OperateInConncurrencyLockAsync;
                SetSplash(AppResources.InternetConnectionIsLost, AppResources.InternetConnectionLostDescription);
                return;
            }

            // During pull-to-refresh the refresh control already shows progress, so the general
            // loading indicator is set only for other callers.
            if (!IsRefreshing)
                SetIsLoading(true);
            await OperateInConncurrencyLockAsync().ConfigureAwait(false);
        }

        private void DefineViewMode()
        {
            // A null Source or an empty Html string both count as no gifts and show the gift
            // splash.
            if (string.IsNullOrEmpty(Source?.Html))
            {
                SetSplash(AppResources.GiftSplahHeader, AppResources.GiftSplashDescription);
                return;
            }

            IsSplashVisible = false;
        }

        protected override void OnNetworkConnected()
        {
            //Reset Concurrency Block to make it possible to write it for sure
            Interlocked.Exchange(ref _concurrentBlocker, 0);
            // The returned task is not awaited, so this method returns before the update finishes.
            UpdateAsync().ConfigureAwait(false);
        }

        protected async Task PullToRefreshCommandHandler()
        {
            // Setting IsRefreshing first stops UpdateAsync from also showing the loading
            // indicator; the reset afterwards also covers the offline path, where the locked
            // update never runs.
            IsRefreshing = true;
            await UpdateAsync();
            IsRefreshing = false;
        }
        #endregion Private

        #region Public
        public async Task InitiallyUpdateAsync()
        {
            if (_isInitiallyUpdated)
                return;

            _isInitiallyUpdated = true;

            if (!_connectivity.IsConnected)
                SetSplash(AppResources.InternetConnectionIsLost, AppResources.InternetConnectionLostDescription);
            else
            {
                SetIsLoading(true);

                ApplySourceContent(await _giftsUpdateService.GetContentAsync());
            }
            // The handler is attached in both the online and offline branches, so later content
            // arrives through the event.
            _giftsUpdateService.GiftsAreUpdated += GiftsUpdateService_GiftsAreUpdated;
        }
        public override void Reset()
        {
            // Clearing the flag lets the next update start even if one was marked as running.
            Interlocked.Exchange(ref _concurrentBlocker, 0);
            base.Reset();
        }
        #endregion Public

        #region Operation Concurrent
        //Thread-safe write blocker (mostly it is useful for button-related command with slow execution)
        private async Task OperateInConncurrencyLockAsync()
        {
            // Exchange returns the previous value, so if a first refresh has set it to 1, a second
            // refresh sees 1 and returns without touching the loading state.
            if (Interlocked.Exchange(ref _concurrentBlocker, 1) != 0)
                return;

            await new Func<Task>(() => _giftsUpdateService.UpdateRemotelyAsync()).WithTryAsync(null,
                ex =>
                {
                    DefineViewMode();

                    if (ex is OperationCanceledByUserException)//No alert, if it was cancelled
                        return;

                    // A LoyaltyException's own message is shown to the user; any other failure
                    // gets the generic data-receive error text.
                    if (ex is LoyaltyException loyaltyException)
                        _viewNavigation.DisplayAlert(AppResources.Warning, loyaltyException.Message, AppResources.Ok);
                    else
                        _viewNavigation.DisplayAlert(AppResources.Warning, AppResources.DataReceiveError, AppResources.Ok);
                });

            // These resets run once WithTryAsync returns, clearing both progress indicators before
            // the blocker is released.
            SetIsLoading(false);
            IsRefreshing = false;
            Interlocked.Exchange(ref _concurrentBlocker, 0); //Release concurrent operation blocker
        }
        #endregion Operation Concurrent
    }
}
