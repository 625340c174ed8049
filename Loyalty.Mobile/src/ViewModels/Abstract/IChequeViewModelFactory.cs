/*
 * Builds purchase or return cheque view models from a bonus rate, currency sign, optional cheque
 * id and mapper.
 */
using Loyalty.Mobile.ViewModels.Buys;
using AutoMapper;

namespace Loyalty.Mobile.ViewModels.Abstract
{
    public interface IChequeViewModelFactory
    {
        ChequeViewModel GetBuy(decimal bonusRate, string currencySign, long? chequeId, IMapper mapper);
        ChequeViewModel GetReturn(decimal bonusRate, string currencySign, long? chequeId, IMapper mapper);
    }
}
