/*
 * Write-off bonus entry marked as IBuyBonus. Its SetChequeViewModel obtains a cheque view model
 * from the factory's GetBuy, passing the four other arguments on unchanged. It stores that value
 * in ChequeViewModel and returns it.
 */
using AutoMapper;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Buys;

namespace Loyalty.Mobile.ViewModels.Bonuses
{
    public class BuyWriteOffBonusViewModel: BonusViewModel, IBuyBonus
    {
        public override ChequeViewModel SetChequeViewModel(decimal bonusRate,
                                                          string currencySign,
                                                          long? chequeId,
                                                          IMapper mapper,
                                                          IChequeViewModelFactory chequeViewModelFactory) => ChequeViewModel = chequeViewModelFactory.GetBuy(bonusRate, currencySign, chequeId, mapper);
    }
}
