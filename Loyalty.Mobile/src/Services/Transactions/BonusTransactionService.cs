/*
 * Fetches bonus transactions from the remote service in fixed-size pages and maps them to bonus
 * view models. The constructor gives the base TransactionService two fetch delegates: one for an
 * explicit date range and one for the month starting at a given day. Each delegate gets a fresh
 * token on every call. GetCustomizedMap reuses cheque view models from items that are already
 * loaded, then lets each cheque set time restrictions from its own bonuses.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.ViewModels.Bonuses;
using AutoMapper;
using Loyalty.Mobile.ViewModels.Buys;
using Loyalty.Mobile.Services.DTOs;
using Loyalty.Mobile.ViewModels.Abstract;

namespace Loyalty.Mobile.Services.Transactions
{
    public class BonusTransactionService 
        : TransactionService<BonusDTO, BonusViewModel>
    {
        public BonusTransactionService(ICustomerProvider customerProvider,
            IRemoteDataService remoteDataService,
            IMapper mapper,
            ILoyaltyCredentialsProvider loyaltyCredentialsProvider)
            : base(customerProvider, remoteDataService, mapper, loyaltyCredentialsProvider)
        {
            // Pages by whole groups: with N items per group, a call made after two groups have
            // loaded skips 2N items and takes the next N within the lower–upper range.
            _getForPeriodFunc = async (lower, upper, groupsLoaded, cancellationToken) =>
            {
                var token = await loyaltyCredentialsProvider.GetTokenAsync();
                return await _remoteDataService
                    .GetBonusGroupsAsync(
                        groupsLoaded * Constants.cDownloadableItemsInGroupQuantity,
                        Constants.cDownloadableItemsInGroupQuantity,
                        lower, upper,
                        loyaltyCredentialsProvider.Url,
                        token,
                        _customerProvider.ApplicationId,
                        cancellationToken)
                    .ConfigureAwait(false);
            };
            // The window runs from midnight of the given day to the same time of day one month
            // later, paged the same way as the range delegate.
            _getPrevGroupDescFunc = async (dateTime, groupsLoaded, cancellationToken) =>
            {
                var token = await loyaltyCredentialsProvider.GetTokenAsync();
                return await _remoteDataService.
                    GetBonusGroupsAsync(
                        groupsLoaded * Constants.cDownloadableItemsInGroupQuantity, Constants.cDownloadableItemsInGroupQuantity,
                        dateTime.Date, dateTime.AddMonths(1),
                        loyaltyCredentialsProvider.Url,
                        token,
                        _customerProvider.ApplicationId,
                        cancellationToken)
                .ConfigureAwait(false);
            };
        }

        protected override IEnumerable<BonusViewModel> GetCustomizedMap(IEnumerable<BonusDTO> dtoCollection, IEnumerable<ITransactionItem> items)
        {
            var mapped = _mapper.Map<IEnumerable<BonusViewModel>>(dtoCollection, opt =>
            {
                // Passes existing cheque view models to the mapping through the context's Items,
                // keyed by the cheque id as a string. The first item for each id wins, because Add
                // would throw on a key that is already present.
                if (items != null && items.Count() > 0)
                {
                    foreach (var item in items)
                    {
                        if (item is BonusViewModel tmp && tmp.ChequeId.HasValue)
                        {
                            if (!opt.Items.ContainsKey(tmp.ChequeId.Value.ToString()))
                            {
                                opt.Items.Add(tmp.ChequeId.Value.ToString(), tmp.ChequeViewModel);
                            }
                        }
                    }
                }
            });
            // Materializes the mapped sequence once, so the grouping below and the returned list
            // work on the same bonus objects.
            var bonuses = mapped as List<BonusViewModel> ?? mapped.ToList();

            // Bonuses without a cheque are skipped; each remaining cheque receives the group of
            // its own bonuses to set its time restrictions.
            bonuses
                .Where(x => x.ChequeViewModel != null)
                .GroupBy(x => x.ChequeViewModel)
                .ToList()
                .ForEach(x => x.Key.SetBonusTimeRestrictions(x));

            return bonuses;
        }
    }
}
