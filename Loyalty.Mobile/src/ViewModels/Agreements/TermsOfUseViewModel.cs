/*
 * Loads the terms of use as HTML, preferring a copy cached in settings under the key "TermsOfUse"
 * and otherwise fetching it from the remote data service. On a cache hit, SetReachableAsync shows
 * the cached copy and detaches the connectivity handlers; on a miss, it probes the mobile app
 * server. InitAsync fetches only after a successful probe with nothing cached. Connectivity events
 * and pull-to-refresh retry through TryGetTerms, which cancels the pending request when the
 * connection drops and renews the token source on reconnect. A successful, non-empty fetch is
 * cached, shown and ends further retries.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Resources;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Extensions;
using Loyalty.Mobile.Views.Infrastructure;
using Plugin.Connectivity.Abstractions;
using Plugin.Settings.Abstractions;
using Xamarin.Forms;

namespace Loyalty.Mobile.ViewModels.Agreements
{
    public class TermsOfUseViewModel : WebNavigatableProperty
    {
        /// <summary>
        /// Supplies the token for each fetch; it is cancelled when connectivity is lost and
        /// replaced by TryGetTerms before the next fetch.
        /// </summary>
        private CancellationTokenSource _cts = new CancellationTokenSource();
        private IRemoteDataService _remoteDataService;
        private IBuildInfoService _buildInfoService;
        /// <summary>
        /// The latest fetch task, which OnSuccess reads to check its status; it is set to an
        /// already completed task when the cache is used.
        /// </summary>
        private Task<string> _termsOfUseReceivingTask;
        /// <summary>
        /// Re-entry flag for TryGetTerms, set at its start and cleared on both of its exits.
        /// </summary>
        private bool _isNetworkConnectionChecking = false;
        private string _termsOfUse;
        protected ISettings _settings;
        private bool _isUpdating = false;
        private bool _isRefreshing;

        public bool IsUpdating { get => _isUpdating; set => SetProperty(ref _isUpdating, value); }
        public ICustomerProvider CustomerProvider { get; private set; }

        public bool IsRefreshing { get => _isRefreshing; set => SetProperty(ref _isRefreshing, value); }
        public ICommand RefreshCommand { get; }
        public override bool IsPullToRefreshEnabled { get; } = true;
        public string Title { get; }

        public TermsOfUseViewModel(
            IRemoteDataService remoteDataService, 
            IBuildInfoService buildInfoService,
            ICustomerProvider customerProvider,
            ISettings settings,
            IViewNavigation viewNavigation)
            : base(viewNavigation)
        {
            Title = AppResources.TermsOfUse;
            CustomerProvider = customerProvider;
            RefreshCommand = new Command(RefreshCommandHandler);
            
            _remoteDataService = remoteDataService;
            _buildInfoService = buildInfoService;
            _settings = settings;
            InitAsync().SuppressWarning();
        }

        private async Task InitAsync()
        { 
            // A non-empty result means offline or unreachable. A non-empty _termsOfUse means
            // SetReachableAsync already showed the cached copy. Either way, no fetch is needed.
            var resultReachable = await SetReachableAsync();
            if (!string.IsNullOrEmpty(resultReachable) || !string.IsNullOrEmpty(_termsOfUse))
                return;
            await GetTerms().ConfigureAwait(false);
        }

        private void RefreshCommandHandler(object obj)
        {
            // TryGetTerms is not awaited here, so IsRefreshing goes back to false as soon as the
            // request has started, not when it ends.
            IsRefreshing = true;
            TryGetTerms(_connectivity.IsConnected);
            IsRefreshing = false;
        }

        /// <summary>
        /// Navigates to this page's own view model only after SetReachableAsync returns an empty
        /// string; any message is shown in an alert instead.
        /// </summary>
        protected async override Task CommandHandlerAsync(object obj)
        {
            var updateErrorMessage = await SetReachableAsync();
            if (!string.IsNullOrEmpty(updateErrorMessage))
            {
                _viewNavigation.DisplayAlert(AppResources.Warning, updateErrorMessage, AppResources.Ok);
                return;
            }
            await _viewNavigation.NavigateOverAsync<TermsOfUseViewModel>().ConfigureAwait(false);
        }

        protected async override void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // Shares the flag with the connectivity-type handler, so overlapping events start only
            // one TryGetTerms at a time. A lost connection reaches TryGetTerms and cancels the
            // pending fetch.
            if (Interlocked.Exchange(ref _concurrentBlocker, 1) == 1)
                return;
            await TryGetTerms(e.IsConnected);
            Interlocked.Exchange(ref _concurrentBlocker, 0);
        }

        protected async override void Connectivity_ConnectivityTypeChanged(object sender, ConnectivityTypeChangedEventArgs e)
        {
            // Type changes that leave the device offline are ignored, so this handler only ever
            // starts a fetch and never cancels one.
            if (!e.IsConnected)
                return;
            if (Interlocked.Exchange(ref _concurrentBlocker, 1) == 1)
                return;
            await TryGetTerms(e.IsConnected);
            Interlocked.Exchange(ref _concurrentBlocker, 0);
        }

        private Task TryGetTerms(bool isConnected)
        {
            //? Перепроверка во избежание запросов терминов и условий при отключенном подключении к интернету
            if (_isNetworkConnectionChecking)
                return Task.CompletedTask;
            _isNetworkConnectionChecking = true;
            // Offline: cancels the token that was handed to the pending request.
            if (!isConnected)
            {
                _cts.Cancel();
                _isNetworkConnectionChecking = false;
                return Task.CompletedTask;
            }
            // Example: the connection drops and _cts is cancelled. On reconnect,
            // IsCancellationRequested is true, so a fresh source is made and the new request gets
            // an uncancelled token.
            if (_cts == null || _cts.IsCancellationRequested)
            {
                _cts = new CancellationTokenSource();
            }
            _isNetworkConnectionChecking = false;
            return GetTerms();
        }

        private Task GetTerms()
        {
            IsUpdating = true;
            // The wrapper stores the request task in _termsOfUseReceivingTask as it creates it.
            // OnSuccess later reads that task to check that it ran to completion.
            Func<Task<string>> getTasksWrapper = () =>
            {
                return _termsOfUseReceivingTask = _remoteDataService.GetTermsOfUse(
                    _buildInfoService.GetVersion(),
                    CustomerProvider.ApplicationId,
                    _cts.Token);
            };

            void OnSuccess(string terms)
            {
                IsUpdating = false;
                IsReachable = true;
                //? Проверки, чтобы вьюха не перезагружалась при запросах по сети и не сбрасывала позицию при скролинге
                if (!_termsOfUseReceivingTask.Status.Equals(TaskStatus.RanToCompletion) || string.IsNullOrEmpty(terms))
                    return;
                _connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
                _connectivity.ConnectivityTypeChanged -= Connectivity_ConnectivityTypeChanged;
                Source = GetSource(terms);
                // Caching under the same key that SetReachableAsync reads lets later instances
                // skip the network.
                _settings.AddOrUpdateValue("TermsOfUse", terms);
            }

            // A failure only clears IsUpdating. Source is left as is and the handlers stay
            // attached, so a later connectivity change retries.
            void OnException(Exception ex)
            {
                IsUpdating = false;
            }

            return getTasksWrapper.WithTryAsync(OnSuccess, OnException);
        }

        private WebViewSource GetSource(string content)
        {
            // Content is inserted unescaped as markup, so "<p>Terms</p>" becomes
            // "<html><body><p>Terms</p></body></html>".
            var html = "<html><body>" + content + "</body></html>";
            return new HtmlWebViewSource
            { Html = html };
        }

        protected async override Task<string> SetReachableAsync()
        {
            _termsOfUse = _settings.GetValueOrDefault("TermsOfUse", string.Empty);
            if (!string.IsNullOrEmpty(_termsOfUse))
            {
                _connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
                _connectivity.ConnectivityTypeChanged -= Connectivity_ConnectivityTypeChanged;
                IsReachable = true;
                _termsOfUseReceivingTask = Task.FromResult(_termsOfUse);
                // Assigns only when Source is null, so a page already showing content is not
                // reloaded.
                Source ??= GetSource(_termsOfUse);
                return string.Empty;
            }

            IsUpdating = true;
            // Проверка активности интернет-подключения
            if (!_connectivity.IsConnected)
            {
                IsReachable = false;
                IsUpdating = false;
                return AppResources.InternetConnectionIsLost;
            }

            // Проверка доступности сервиса
            // The proxy the terms come from; a port it names is probed instead of the default one.
            var match = Regex.Match(Constants.cMobileAppServerUrl, Constants.cHostNamePattern);
            var proxy = new Uri(Constants.cMobileAppServerUrl);
            // Example: a server URL naming port 8080 is probed on 8080, while one whose port is
            // its scheme's default is probed on 80.
            IsReachable = match.Success ? await _connectivity.IsRemoteReachable(match.Value, proxy.IsDefaultPort ? 80 : proxy.Port) : false;
            IsUpdating = false;
            return IsReachable ? string.Empty : AppResources.RegistrationServiceIsUnavailable;
        }
    }
}
