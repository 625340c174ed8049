/*
 * Loads the customer's indicator from the local repository or the loyalty server and publishes it
 * through `IndicatorsUpdated`. `UpdateLocallyAsync` maps the first stored indicator and raises the
 * event only on request. `UpdateRemotelyAsync` fetches one indicator inside `WithUrlCheck`,
 * synchronizes it into the repository, and raises the event with the synchronized record.
 * `UpdateAsync` reads the `DownloadTypes` flags: it runs the local load first when `Locally` is
 * set, then the remote one when `Remotely` is set. It catches every exception from both steps.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Loyalty.Mobile.DAL.Model;
using Loyalty.Mobile.DAL.Repositories.Abstract;
using Loyalty.Mobile.Enums;
using Loyalty.Mobile.Extensions;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Args;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace Loyalty.Mobile.Services
{
    public class IndicatorUpdateService : UpdateService
    {
        #region Fields

        private IIndicatorRepository _indicatorRepository;
        private IUrlUpdateService _urlUpdateService;

        #endregion

        #region Events

        public virtual event EventHandler<IndicatorUpdatedEventArgs> IndicatorsUpdated;

        #endregion

        #region ctor

        public IndicatorUpdateService(
            IRemoteDataService remoteDataService,
            ICustomerProvider customerProvider,
            ILoyaltyCredentialsProvider loyaltyCredentialsProvider,
            IIndicatorRepository indicatorRepository,
            IUrlUpdateService urlUpdateService,
            RemoteProvider remoteProvider) 
            : base(remoteDataService, customerProvider, loyaltyCredentialsProvider, remoteProvider)
        {
            _indicatorRepository = indicatorRepository;
            // Reassigns the same provider that was already passed to the base constructor.
            _loyaltyCredentialsProvider = loyaltyCredentialsProvider;
            _urlUpdateService = urlUpdateService;
        }

        #endregion

        #region Methods

        public virtual async Task<ViewModels.IndicatorViewModel> UpdateLocallyAsync(bool shouldRaise = false)
        {
            // Reading the repository and mapping both run on a thread-pool thread.
            var res = await Task.Run(() => {
                var indecators = _indicatorRepository.FindAll();
                
                // Only the first stored indicator is used.
                return Mapper.Map<ViewModels.IndicatorViewModel>(indecators.FirstOrDefault());
            });

            // The event is optional, so a caller that only wants the value does not notify
            // subscribers.
            if (shouldRaise)
            {
                IndicatorsUpdated?.Invoke(this, new IndicatorUpdatedEventArgs { Indicator = res });
            }

            return res;
        }

        public Task UpdateRemotelyAsync()
        {
            return _urlUpdateService.WithUrlCheck(async () =>
            {
                var token = await _loyaltyCredentialsProvider.GetTokenAsync();
                var currentDto = await _remoteDataService.GetIndicator(_loyaltyCredentialsProvider.Url, token, _customerProvider.ApplicationId, System.Threading.CancellationToken.None);
                var result = await Task.Run( () => {
                    var model = Mapper.Map<IndicatorModel>(currentDto);
                    // `Synchronize` receives a one-element array, and the first element of its
                    // result is the record that gets published.
                    var synchRes = _indicatorRepository.Synchronize(new[] { model });

                    return Mapper.Map<ViewModels.IndicatorViewModel>(synchRes.FirstOrDefault());
                });

                // The event carries the synchronized record rather than the raw server reply.
                IndicatorsUpdated?.Invoke(this, new IndicatorUpdatedEventArgs { Indicator = result });
            }, _connectivity);
        }

        public virtual async Task UpdateAsync(DownloadTypes types)
        {
            try
            {
                // Flag test example: `types = Locally | Remotely` makes both checks true, so the
                // stored indicator is published first and the server copy follows.
                var isRemotelyUpdateRequired = (types & DownloadTypes.Remotely).Equals(DownloadTypes.Remotely);
                // Both branches call `UpdateLocallyAsync` with `shouldRaise` true. They differ
                // only in `ConfigureAwait(false)` on the local-only path.
                if ((types & DownloadTypes.Locally).Equals(DownloadTypes.Locally))
                {
                    if (!isRemotelyUpdateRequired)
                    {
                        await UpdateLocallyAsync(shouldRaise: true).ConfigureAwait(false);
                    }
                    else
                    {
                        await UpdateLocallyAsync(true);
                    }
                }

                // A local-only request ends here.
                if (!isRemotelyUpdateRequired)
                {
                    return;
                }
                // Any exception from either step, including ones from `WithUrlCheck`, is swallowed
                // by the empty catch below, so callers never see a failure.
                await UpdateRemotelyAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
            }
        }
        #endregion
    }
}
