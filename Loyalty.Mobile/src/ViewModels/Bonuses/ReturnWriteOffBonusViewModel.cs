/*
 * Write-off bonus entry marked as IReturnBonus. Its SetChequeViewModel builds the cheque view
 * model through the factory's GetReturn with the four other arguments passed on unchanged. It
 * assigns the result to ChequeViewModel and returns it.
 */
using AutoMapper;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Buys;

namespace Loyalty.Mobile.ViewModels.Bonuses
{
    public class ReturnWriteOffBonusViewModel: BonusViewModel, IReturnBonus
    {
        public override ChequeViewModel SetChequeViewModel(decimal bonusRate,
                                                          string currencySign,
                                                          long? chequeId,
                                                          IMapper mapper,
                                                          IChequeViewModelFactory chequeViewModelFactory) => ChequeViewModel = chequeViewModelFactory.GetReturn(bonusRate, currencySign, chequeId, mapper);
    }
}
