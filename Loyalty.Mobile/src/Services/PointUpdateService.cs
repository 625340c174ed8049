/*
 * Fetches the customer's points from the server inside the URL check and publishes their
 * advertising texts as one string through PointsAreUpdated. Nothing is stored locally, so
 * listeners are the only consumers of the result.
 */
using Loyalty.Mobile.Extensions;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Args;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Loyalty.Mobile.Services
{
    public class PointUpdateService : UpdateService
    {
        public virtual event EventHandler<PointContentUpdatedEventArgs> PointsAreUpdated;

        private IUrlUpdateService _urlUpdateService;

        [SuppressMessage("Style", "IDE0290:Use primary constructor", Justification = "It looks perverted in that case")]
        public PointUpdateService(
            IRemoteDataService remoteDataService,
            ICustomerProvider customerProvider,
            ILoyaltyCredentialsProvider loyaltyCredentialsProvider,
            IUrlUpdateService urlUpdateService,
            RemoteProvider remoteProvider) : base(remoteDataService, customerProvider, loyaltyCredentialsProvider, remoteProvider)
        {
            _urlUpdateService = urlUpdateService;
        }

        public virtual Task UpdateRemotelyAsync()
        {
            return _urlUpdateService.WithUrlCheck(async () =>
            {
                // These awaits keep the captured context, so the event is raised back on the
                // caller's context when there is one.
                var token = await _loyaltyCredentialsProvider.GetTokenAsync();

                var pointDtos = await _remoteDataService.GetPoints(
                    _loyaltyCredentialsProvider.Url,
                    token,
                    _customerProvider.ApplicationId);

                // Texts are joined in server order with no separator. A null text adds nothing,
                // and an empty list yields an empty string, which is still sent to listeners.
                var builder = new StringBuilder();
                pointDtos.ToList().ForEach(x =>
                {
                    builder.Append(x.AdvertisingText);
                });

                var content = builder.ToString();

                PointsAreUpdated?.Invoke(this, new PointContentUpdatedEventArgs { Content = content });
            }, _connectivity);
        }
    }
}
