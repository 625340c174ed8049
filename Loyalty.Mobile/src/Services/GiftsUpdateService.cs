/*
 * Fetches gift offers from the loyalty server, concatenates them into one content string, caches
 * it and raises `GiftsAreUpdated`. `UpdateRemotelyAsync` uses an interlocked flag so only one
 * fetch runs at a time. Callers that arrive during a fetch await a `TaskCompletionSource` that the
 * running fetch completes in its finally block. `GetContentAsync` returns the cached string: it
 * waits for a running fetch, or starts the first one if none has finished its body yet. The fetch
 * runs inside `WithUrlCheck` of the URL update service, using the base class connectivity.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Loyalty.Mobile.Extensions;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.ViewModels.Abstract;
using Xamarin.Essentials;
using Loyalty.Mobile.ViewModels.Args;
using System.ComponentModel.Design;

namespace Loyalty.Mobile.Services
{
    public class GiftsUpdateService : UpdateService
    {
        #region Fields

        /// <summary>
        /// Set only after the fetch body has run to its end, so `GetContentAsync` keeps starting
        /// fetches until one does.
        /// </summary>
        private bool _hasUpdated;
        private string _lastReceivedContent;

        private TaskCompletionSource<bool> _updateTaskSource = new TaskCompletionSource<bool>();
        private IUrlUpdateService _urlUpdateService;

        /// <summary>
        /// 0 when idle and 1 while a fetch runs. It is written only through `Interlocked.Exchange`,
        /// so two callers cannot both claim it.
        /// </summary>
        private int _isUpdating;

        #endregion

        #region Events

        public virtual event EventHandler<GiftContentUpdatedEventArgs> GiftsAreUpdated;

        #endregion

        #region ctor
        public GiftsUpdateService(
            IRemoteDataService remoteDataService,
            ICustomerProvider customerProvider,
            ILoyaltyCredentialsProvider loyaltyCredentialsProvider,
            IUrlUpdateService urlUpdateService,
            RemoteProvider remoteProvider) : base(remoteDataService, customerProvider, loyaltyCredentialsProvider, remoteProvider)
        {
            _urlUpdateService = urlUpdateService;
        }
        #endregion

        #region Methods

        public virtual async Task UpdateRemotelyAsync()
        {
            // `Exchange` returns the previous value. A nonzero result means another call holds the
            // flag, so this call waits for that fetch instead of starting its own.
            if (Interlocked.Exchange(ref _isUpdating, 1) != default(int))
            {
                await _updateTaskSource.Task.ConfigureAwait(false);
                return;
            }

            // A completed source is replaced, so callers arriving during this fetch wait for this
            // run rather than returning at once.
            if (_updateTaskSource == null || _updateTaskSource.Task.Status.Equals(TaskStatus.RanToCompletion))
            {
                _updateTaskSource = new TaskCompletionSource<bool>();
            }

            try
            {
                await _urlUpdateService.WithUrlCheck(async () =>
                {
                    var token = await _loyaltyCredentialsProvider.GetTokenAsync();
                    var dtos = await _remoteDataService.GetOffers(_loyaltyCredentialsProvider.Url, token, _customerProvider.ApplicationId, System.Threading.CancellationToken.None);

                    if (dtos != null && dtos.Any())
                    {
                        var builder = new StringBuilder();
                        // Offers from every dto are appended in order with no separator.
                        dtos.SelectMany(x => x.Offers).ToList().ForEach(x => builder.Append(x));

                        // If the reply is null or empty, the previous content is kept and still
                        // sent with the event below.
                        _lastReceivedContent = builder.ToString();
                    }

                    GiftsAreUpdated?.Invoke(this, new GiftContentUpdatedEventArgs { Content = _lastReceivedContent });
                    _hasUpdated = true;
                }, _connectivity).ConfigureAwait(false);
            }
            finally
            {
                // Runs even when the fetch throws, so waiting callers are released normally. The
                // exception reaches only the caller that ran the fetch.
                _updateTaskSource.TrySetResult(true);
                // The flag is cleared after the source completes, so a new call can start the next
                // fetch.
                Interlocked.Exchange(ref _isUpdating, default(int));
            }
        }

        public async Task<string> GetContentAsync()
        {
            // A running fetch is awaited directly instead of starting a second call.
            if (_isUpdating > default(int))
            {
                await _updateTaskSource.Task;
            }
            else if (!_hasUpdated)
            {
                await UpdateRemotelyAsync().ConfigureAwait(false);
            }

            // Null if no fetch has yet received any offers.
            return _lastReceivedContent;
        }

        #endregion
    }
}
