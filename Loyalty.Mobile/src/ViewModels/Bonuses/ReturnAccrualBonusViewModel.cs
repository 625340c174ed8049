/*
 * Accrual bonus entry marked as IAccrualBonus and IReturnBonus. Its SetChequeViewModel uses the
 * factory's GetReturn instead of GetBuy, passing the rate, currency sign, cheque id and mapper. It
 * stores the result in ChequeViewModel and also returns it.
 */
using AutoMapper;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Buys;

namespace Loyalty.Mobile.ViewModels.Bonuses
{
    public class ReturnAccrualBonusViewModel: BonusViewModel, IAccrualBonus, IReturnBonus
    {
        public override ChequeViewModel SetChequeViewModel(decimal bonusRate,
                                                          string currencySign,
                                                          long? chequeId,
                                                          IMapper mapper,
                                                          IChequeViewModelFactory chequeViewModelFactory) => ChequeViewModel = chequeViewModelFactory.GetReturn(bonusRate, currencySign, chequeId, mapper);
    }
}
