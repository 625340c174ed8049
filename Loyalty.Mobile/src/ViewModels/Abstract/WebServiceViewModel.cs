/*
 * Base for view models that load remote data. It holds the remote service, settings and
 * credentials, and binds loading, splash and loading-indicator state. When the device comes back
 * online, the connectivity handler unsubscribes itself, turns loading on, hides the splash, calls
 * OnNetworkConnected and then awaits any stored _onConnectedDelayFunc, so work postponed while
 * offline runs once. Reset removes that subscription and clears the concurrency flag.
 */
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Services.Abstract;
using Plugin.Connectivity.Abstractions;
using Plugin.Settings.Abstractions;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Loyalty.Mobile.ViewModels.Abstract
{
    public abstract class WebServiceViewModel : ExecutableViewModel
    {
        protected IRemoteDataService _remoteDataService;

        protected int _concurrentBlocker;

        protected ISettings _settings;
        protected ICredentialsProvider _credentialsProvider;

        protected virtual bool _isAutorization { get; }

        protected bool _isUpdatingBlocked;

        /// <summary>
        /// Tracks whether Connectivity_ConnectivityChanged is attached; both the handler and Reset
        /// clear it when they detach.
        /// </summary>
        protected bool _isConnetionChangedSubscribed;
        /// <summary>
        /// Work to run after reconnection; null means nothing is deferred.
        /// </summary>
        protected Func<Task> _onConnectedDelayFunc;

        #region Fields

        public WebServiceViewModel(ICustomerProvider customerProvider, IRemoteDataService remoteDataService, ISettings settings, ICredentialsProvider credentialsProvider)
        {
            _remoteDataService = remoteDataService;

            _settings = settings;
            _credentialsProvider = credentialsProvider;

            // The loading indicator's title starts out visible.
            _isLoadingIndicatorTitleVisible = true;

            CustomerProvider = customerProvider;
        }

        #endregion

        public ICustomerProvider CustomerProvider { get; private set; }

        #region Bindings

        private bool _isLoading;
        public virtual bool IsLoading
        {
            get => _isLoading;
            protected set => SetProperty(ref _isLoading, value);
        }

        private bool _isLoadingBackgroundVisible;
        public virtual bool IsLoadingBackgroundVisible
        {
            get => _isLoadingBackgroundVisible;
            protected set => SetProperty(ref _isLoadingBackgroundVisible, value);
        }

        private bool _isLoadingIndicatorTitleVisible;
        public virtual bool IsLoadingIndicatorTitleVisible
        {
            get => _isLoadingIndicatorTitleVisible;
            protected set => SetProperty(ref _isLoadingIndicatorTitleVisible, value);
        }

        private bool _isSplashVisible;
        public virtual bool IsSplashVisible
        {
            get => _isSplashVisible;
            set => SetProperty(ref _isSplashVisible, value);
        }

        private string _splashHeader;
        public virtual string SplashHeader
        {
            get => _splashHeader;
            set => SetProperty(ref _splashHeader, value);
        }

        private string _splashDescription;
        public virtual string SplashDescription
        {
            get => _splashDescription;
            set => SetProperty(ref _splashDescription, value);
        }
        #endregion Bindings

        protected async void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // Disconnect events are ignored, so the handler stays attached until a connection
            // appears.
            if (!e.IsConnected)
            {
                return;
            }

            //
            // Устройство подключилось к сети интернет.
            //

            _connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            _isConnetionChangedSubscribed = false;

            SetIsLoading(true);

            IsSplashVisible = false;

            // The hook runs before the deferred work, so subclasses can prepare any state that
            // work needs.
            OnNetworkConnected();

            if (_onConnectedDelayFunc != null)
            {
                await _onConnectedDelayFunc.Invoke().ConfigureAwait(false);
            }
        }

        protected virtual void OnNetworkConnected() { }

        protected virtual void SetIsLoading(bool loading)
        {
            IsLoading = loading;
        }

        /// <summary>
        /// Shows the splash with the given texts; the connectivity handler hides it again on
        /// reconnection.
        /// </summary>
        protected virtual void SetSplash(string header, string description)
        {
            SplashHeader = header;
            SplashDescription = description;

            IsSplashVisible = true;
        }

        /// <summary>
        /// Clears _concurrentBlocker so that a later operation can take it again.
        /// </summary>
        public virtual void Reset()
        {
            _connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            _isConnetionChangedSubscribed = false;

            Interlocked.Exchange(ref _concurrentBlocker, 0);
        }
    }
}
