/*
 * Bonus entry whose SetChequeViewModel builds its cheque through the factory's GetBuy. The method
 * passes bonusRate, currencySign, chequeId and mapper on unchanged. It stores the result in
 * ChequeViewModel, and the assignment expression returns that result.
 */
using AutoMapper;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Buys;

namespace Loyalty.Mobile.ViewModels.Bonuses
{
    public class BurnedBonusViewModel: BonusViewModel
    {
        public override ChequeViewModel SetChequeViewModel(decimal bonusRate,
                                                          string currencySign,
                                                          long? chequeId,
                                                          IMapper mapper,
                                                          IChequeViewModelFactory chequeViewModelFactory) => ChequeViewModel = chequeViewModelFactory.GetBuy(bonusRate, currencySign, chequeId, mapper);
    }
}
