/*
 * Write-off bonus entry marked as ISystemBonus, so it can use the system detail handler. Its
 * SetChequeViewModel uses the factory's GetReturn, passes the rate, currency sign, cheque id and
 * mapper, and stores the result in ChequeViewModel.
 */
using AutoMapper;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Buys;

namespace Loyalty.Mobile.ViewModels.Bonuses
{
    public class SystemWriteOffBonusViewModel: BonusViewModel, ISystemBonus
    {
        public override ChequeViewModel SetChequeViewModel(decimal bonusRate,
                                                          string currencySign,
                                                          long? chequeId,
                                                          IMapper mapper,
                                                          IChequeViewModelFactory chequeViewModelFactory) => ChequeViewModel = chequeViewModelFactory.GetReturn(bonusRate, currencySign, chequeId, mapper);
    }
}
