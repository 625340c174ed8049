/*
 * Accrual bonus entry marked as IAccrualBonus and ISystemBonus, so SystemBonusDetailHandler can
 * show its dates. Its SetChequeViewModel calls the factory's GetBuy and stores the returned cheque
 * view model in ChequeViewModel.
 */
using AutoMapper;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Buys;

namespace Loyalty.Mobile.ViewModels.Bonuses
{
    public class SystemAccrualBonusViewModel : BonusViewModel, IAccrualBonus, ISystemBonus
    {
        public override ChequeViewModel SetChequeViewModel(decimal bonusRate,
                                                          string currencySign,
                                                          long? chequeId,
                                                          IMapper mapper,
                                                          IChequeViewModelFactory chequeViewModelFactory) => ChequeViewModel = chequeViewModelFactory.GetBuy(bonusRate, currencySign, chequeId, mapper);
    }
}
