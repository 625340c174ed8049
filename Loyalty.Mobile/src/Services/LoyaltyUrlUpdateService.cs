/*
 * Keeps the stored loyalty server URL current. `CheckUrlAsync` first pings the stored URL and
 * leaves it unchanged if the server is alive. Otherwise it asks for the actual URL using the token
 * from `_mironorCredentialsProvider` and the build version, and stores that URL when it differs.
 * An interlocked flag lets one check run, and other callers await a `TaskCompletionSource` that
 * `isChangedRes` completes before they read the shared `_isChanged`. While `RemoteProvider` is not
 * completed, the service follows its remote swaps until the provider stops observing.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Args;
using Xamarin.Essentials;

namespace Loyalty.Mobile.Services
{
    public class LoyaltyUrlUpdateService : IUrlUpdateService
    {
        #region Fields

        private ICustomerProvider _customerProvider;
        private IRemoteDataService _remoteDataService;
        private IBuildInfoService _buildInfoService;

        private IMironorCredentialsProvider _mironorCredentialsProvider;
        private ILoyaltyCredentialsProvider _loyaltyCredentialsProvider;

        /// <summary>
        /// 0 until the first check starts, then set to 1. No code here resets it.
        /// </summary>
        private int _urlUpdateSynch;

        /// <summary>
        /// Shared result that waiting callers read after the source completes.
        /// </summary>
        private bool _isChanged { get; set; }

        /// <summary>
        /// Created once and never replaced, so once completed it stays completed.
        /// </summary>
        private TaskCompletionSource<bool> _urlUpdateTaskCompletionSource = new TaskCompletionSource<bool>();

        #endregion

        #region ctor

        public LoyaltyUrlUpdateService(
            IBuildInfoService buildInfoService,
            IRemoteDataService remoteDataService,
            ICustomerProvider customerProvider,
            ILoyaltyCredentialsProvider loyaltyCredentialsProvider,
            IMironorCredentialsProvider mironorCredentialsProvider,
            RemoteProvider remoteProvider)
        {
            _customerProvider = customerProvider;
            _buildInfoService = buildInfoService;
            _remoteDataService = remoteDataService;

            _mironorCredentialsProvider = mironorCredentialsProvider;
            _loyaltyCredentialsProvider = loyaltyCredentialsProvider;

            // Subscribes only while the provider is still observing. Once it reports completed,
            // the remote passed in is kept.
            if (!remoteProvider.IsCompleted)
            {
                remoteProvider.OnRemoteChanged += RemoteProvider_OnRemoteChanged;
                remoteProvider.OnStopRemoteObserving += RemoteProvider_OnStopRemoteObserving;
            }
        }

        #endregion

        #region Methods

        public async Task<bool> CheckUrlAsync()
        {
            // Because the flag stays 1, every call after the first lands here. It awaits the
            // already completed source and returns the stored `_isChanged`.
            if (Interlocked.Exchange(ref _urlUpdateSynch, 1) != default(int))
            {
                await _urlUpdateTaskCompletionSource.Task;
                return _isChanged;
            }

            try
            {
                var url = _loyaltyCredentialsProvider.Url;

                // If service is alive do not need to check actual url
                if (await _remoteDataService.CheckAliveAsync(url))
                {
                    return isChangedRes(false);
                }

                var token = await _mironorCredentialsProvider.GetTokenAsync();
                // The actual URL lookup uses the token from `_mironorCredentialsProvider`, not the
                // loyalty credentials.
                var actualUrl = await _remoteDataService.GetActualLoyaltyUrl(token, _buildInfoService.GetVersion(), _customerProvider.ApplicationId, System.Threading.CancellationToken.None);

                // An empty reply, or the same URL, keeps the stored URL and reports no change.
                if (string.IsNullOrEmpty(actualUrl) || actualUrl.Equals(url))
                {
                    return isChangedRes(false);
                }

                // Stored before the source completes, so waiting callers find the new URL already
                // in place.
                _loyaltyCredentialsProvider.SetUrl(actualUrl);

                return isChangedRes(true);
            }
            catch
            {
                // On failure the source is still completed with `_isChanged` false to release
                // waiters. The exception is then rethrown to this caller only.
                isChangedRes(false);
                throw;
            }
        }

        public async Task<bool> GetIsChangedAsync()
        {
            // No check has started yet, so the default false is returned without waiting.
            if (_urlUpdateSynch == default(int))
            {
                return _isChanged;
            }

            await _urlUpdateTaskCompletionSource.Task;
            return _isChanged;
        }

        private void RemoteProvider_OnRemoteChanged(object sender, RemoteChangedEventArgs e)
        {
            _remoteDataService = e.Remote;
        }

        private void RemoteProvider_OnStopRemoteObserving(object sender, EventArgs e)
        {
            // A sender that is not a `RemoteProvider` is ignored. Otherwise both handlers are
            // removed, and later remote swaps are no longer followed.
            if (!(sender is RemoteProvider provider))
            {
                return;
            }

            provider.OnRemoteChanged -= RemoteProvider_OnRemoteChanged;
            provider.OnStopRemoteObserving -= RemoteProvider_OnStopRemoteObserving;
        }

        /// <summary>
        /// The result is written before `TrySetResult`. Waiters resume on completion and read
        /// `_isChanged`, so reversing the two would let them read the old value. `TrySetResult`
        /// does nothing if the source is already completed.
        /// </summary>
        private bool isChangedRes(bool isChanged)
        {
            _isChanged = isChanged;
            _urlUpdateTaskCompletionSource.TrySetResult(true);
            return isChanged;
        }

        #endregion
    }
}
