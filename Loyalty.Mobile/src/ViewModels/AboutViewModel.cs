/*
 * Loads the loyalty program's "about" HTML into a web view source, or shows a splash when the
 * device is offline or no HTML comes back. InitiallyUpdateAsync and the pull-to-refresh command
 * both go through UpdateAsync. When offline, UpdateAsync subscribes once to connectivity changes,
 * stores OnConnectedDelayFuncAsync in _onConnectedDelayFunc and shows the lost-connection splash.
 * When online, it runs the fetch directly. The fetch is guarded by _concurrentBlocker, so only one
 * fetch runs at a time, and Reset clears that guard.
 */
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Resources;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Extensions;
using Plugin.Connectivity.Abstractions;
using Plugin.Settings.Abstractions;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Loyalty.Mobile.ViewModels
{
    public class AboutViewModel : WebServiceViewModel
    {
        private ILoyaltyCredentialsProvider _loyaltyCredentialsProvider;
        /// <summary>
        /// Set after the first attempt, whether it fetched or hit the offline path, so
        /// InitiallyUpdateAsync does nothing after that.
        /// </summary>
        private bool _isInitiallyUpdated = false;

        private HtmlWebViewSource _source;
        public HtmlWebViewSource Source
        {
            get => _source;
            private set
            {
                SetProperty(ref _source, value);
            }
        }
        private bool _isRefreshing;

        public virtual bool IsRefreshing
        {
            get => _isRefreshing;
            private set
            {
                SetProperty(ref _isRefreshing, value);
            }
        }
        public ICommand PullToRefreshCommand { get; }

        public AboutViewModel(ICustomerProvider customerProvider, IRemoteDataService remoteDataService, ISettings settings, ILoyaltyCredentialsProvider loyaltyCredentialsProvider) : base(customerProvider, remoteDataService, settings, loyaltyCredentialsProvider)
        {
            _loyaltyCredentialsProvider = loyaltyCredentialsProvider;

            // The command's parameter goes to the virtual handler, so subclasses can change the
            // pull behavior.
            PullToRefreshCommand = new Command(async (parameter) => await PullToRefreshCommandHandler(parameter).ConfigureAwait(continueOnCapturedContext: false));
        }

        public virtual async Task InitiallyUpdateAsync()
        {
            // Only the first call does work; later refreshes come through the pull command
            // instead.
            if (_isInitiallyUpdated)
                return;

            await UpdateAsync().ConfigureAwait(continueOnCapturedContext: false);
        }

        public override void Reset()
        {
            base.Reset();

            // Releases the fetch guard so a later fetch can run after a reset.
            Interlocked.Exchange(ref _concurrentBlocker, 0);
        }

        protected async Task UpdateAsync()
        {
            if (!_connectivity.IsConnected)
            {
                // The flag keeps the handler from being attached twice across repeated offline
                // updates.
                if (!_isConnetionChangedSubscribed)
                {
                    _connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;

                    _isConnetionChangedSubscribed = true;
                }

                _onConnectedDelayFunc = OnConnectedDelayFuncAsync;

                SetSplash(AppResources.InternetConnectionIsLost, AppResources.InternetConnectionLostDescription);

                // Stops a pull spinner, since no fetch will run.
                IsRefreshing = false;

                _isInitiallyUpdated = true;

                return;
            }

            await OnConnectedDelayFuncAsync().ConfigureAwait(continueOnCapturedContext: false);
        }
        protected virtual async Task PullToRefreshCommandHandler( object b)
        {
            IsRefreshing = true;

            await UpdateAsync().ConfigureAwait(false);
        }

        protected override void SetIsLoading(bool loading)
        {
            base.SetIsLoading(loading);

            IsLoadingBackgroundVisible = loading;
        }

        private async Task OnConnectedDelayFuncAsync()
        {
            // Exchange sets the guard to 1 and returns the old value. The first caller sees 0 and
            // proceeds, while a second caller, such as a pull during the initial load, sees 1.
            if (Interlocked.Exchange(ref _concurrentBlocker, 1) != 0)
            {
                // The running fetch shows its own loading, so a pull's spinner stops here.
                IsRefreshing = false;
                return;
            }

            // Any earlier splash and the pull spinner are cleared before the loading indicator
            // takes over.
            IsSplashVisible = false;
            IsRefreshing = false;

            SetIsLoading(true);

#pragma warning disable CA2007 // Рассмотрите возможность вызова ConfigureAwait для ожидаемой задачи.
            // This await has no ConfigureAwait(false), so its continuation resumes on the captured
            // context if there is one.
            var token = await _loyaltyCredentialsProvider.GetTokenAsync();
#pragma warning restore CA2007 // Рассмотрите возможность вызова ConfigureAwait для ожидаемой задачи.

            // The lambda passed to WithTryAsync assigns Source from the returned HTML. A null or
            // empty result shows the about splash instead.
            if (string.IsNullOrEmpty(await new Func<Task<string>>(() => _remoteDataService.GetAboutLoyaltyProgramm(_credentialsProvider.Url, token, CustomerProvider.ApplicationId)).WithTryAsync(html => Source = new HtmlWebViewSource() { Html = html }, null)))
            {
                SetSplash(AppResources.AboutSplashHeader, AppResources.AboutSplashDescription);
            }

            SetIsLoading(false);

            _isInitiallyUpdated = true;

            // Released last, after loading is turned off, so an overlapping call can't start until
            // this fetch has finished.
            Interlocked.Exchange(ref _concurrentBlocker, 0);
        }


    }
}
