/*
 * The two loading delegates that TransactionService needs are set here, both calling
 * GetChequeGroupsAsync for one page of receipts. The page is located with skip equal to the groups
 * already loaded times the group size, and take equal to the group size. CardId is read when a
 * delegate runs, not when it is built, so a card chosen later still applies.
 */
using AutoMapper;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.Services.DTOs;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Buys;

namespace Loyalty.Mobile.Services.Transactions
{
    /// <summary>
    /// Purchase and return receipts of the card asked for (of every card without one), in groups
    /// of ten like the bonuses.
    /// </summary>
    public class BuyTransactionService
        : TransactionService<ModernChequeRefDTO, ChequeViewModel>
    {
        public BuyTransactionService(ICustomerProvider customerProvider,
            IRemoteDataService remoteDataService,
            IMapper mapper,
            ILoyaltyCredentialsProvider loyaltyCredentialsProvider)
            : base(customerProvider, remoteDataService, mapper, loyaltyCredentialsProvider)
        {
            // Example, with a group size of 10: groupsLoaded 2 asks for skip 20, take 10 inside
            // the given period.
            _getForPeriodFunc = async (lower, upper, groupsLoaded, cancellationToken) =>
            {
                var token = await loyaltyCredentialsProvider.GetTokenAsync();
                return await _remoteDataService
                    .GetChequeGroupsAsync(CardId, groupsLoaded * Constants.cDownloadableItemsInGroupQuantity, Constants.cDownloadableItemsInGroupQuantity, lower, upper,
                        loyaltyCredentialsProvider.Url, token, _customerProvider.ApplicationId, cancellationToken)
                    .ConfigureAwait(false);
            };
            // The window runs from the given day to one month later; the base class passes the 1st
            // of a month, so this covers that month to the 1st of the next.
            _getPrevGroupDescFunc = async (dateTime, groupsLoaded, cancellationToken) =>
            {
                var token = await loyaltyCredentialsProvider.GetTokenAsync();
                return await _remoteDataService
                    .GetChequeGroupsAsync(CardId, groupsLoaded * Constants.cDownloadableItemsInGroupQuantity, Constants.cDownloadableItemsInGroupQuantity, dateTime.Date, dateTime.AddMonths(1),
                        loyaltyCredentialsProvider.Url, token, _customerProvider.ApplicationId, cancellationToken)
                    .ConfigureAwait(false);
            };
        }
    }
}
