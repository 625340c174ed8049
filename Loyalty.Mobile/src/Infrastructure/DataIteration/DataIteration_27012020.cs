/*
 * Data iteration 1 writes the loyalty URL, the loyalty token and the application id as key/value
 * pairs through IDataShareService. If the loyalty credentials are not yet set, IterateAsync
 * returns at once and subscribes to the provider's OnSet event. The pairs are then written when
 * that event fires.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Loyalty.Mobile.Infrastructure.DataIteration.Attributes;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.ViewModels.Abstract;

namespace Loyalty.Mobile.Infrastructure.DataIteration
{
    [Iteration(1)]
    public class DataIteration_27012020 : IIteration
    {
        private IDataShareService _dataShareService;
        private ICustomerProvider _customerProvider;
        private readonly ILoyaltyCredentialsProvider _loyaltyCredentialsProvider;

        public DataIteration_27012020(IDataShareService dataShareService,
            ICustomerProvider customerProvider,
            ILoyaltyCredentialsProvider loyaltyCredentialsProvider)
        {
            _dataShareService = dataShareService;
            _customerProvider = customerProvider;
            _loyaltyCredentialsProvider = loyaltyCredentialsProvider;
        }

        public async Task IterateAsync()
        {
            if (!await _loyaltyCredentialsProvider.GetAreSetAsync().ConfigureAwait(false))
            {
                // The handler is not removed in this class, so every later OnSet rewrites the
                // pairs. Each call to IterateAsync made while the credentials are unset adds
                // another subscription.
                _loyaltyCredentialsProvider.OnSet += LoyaltyCredentialsProvider_OnSet;
                return;
            }

            await SetPairs().ConfigureAwait(false);
        }

        /// <summary>
        /// Event handlers must return void, so the Task from SetPairs is awaited here and is not
        /// returned to whoever raised OnSet.
        /// </summary>
        private async void LoyaltyCredentialsProvider_OnSet(object sender, System.EventArgs e)
        {
            await SetPairs().ConfigureAwait(false);
        }

        private async Task SetPairs()
        {
            var token = await _loyaltyCredentialsProvider.GetTokenAsync().ConfigureAwait(false);

            // Only the token is fetched asynchronously; Url and ApplicationId are read at the
            // moment the list is built.
            var pairs = new List<(string, string)> {
                ("loyalty_url", _loyaltyCredentialsProvider.Url),
                ("loyalty_token", token),
                ("company_id", _customerProvider.ApplicationId)
            };

            _dataShareService.Set(pairs);
        }
    }
}
