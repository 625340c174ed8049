/*
 * Accrual bonus entry, marked as both IAccrualBonus and IBuyBonus. Its SetChequeViewModel calls
 * the factory's GetBuy with the rate, currency sign, cheque id and mapper. It then stores the
 * result in ChequeViewModel and returns it through the assignment expression.
 */
using AutoMapper;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Buys;

namespace Loyalty.Mobile.ViewModels.Bonuses
{
    public class BuyAccrualBonusViewModel: BonusViewModel, IAccrualBonus , IBuyBonus
    {
        public override ChequeViewModel SetChequeViewModel(decimal bonusRate,
                                                          string currencySign,
                                                          long? chequeId,
                                                          IMapper mapper, 
                                                          IChequeViewModelFactory chequeViewModelFactory) => ChequeViewModel = chequeViewModelFactory.GetBuy(bonusRate, currencySign, chequeId, mapper);
    }
}
