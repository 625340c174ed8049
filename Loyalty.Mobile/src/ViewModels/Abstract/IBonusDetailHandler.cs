/*
 * Ordered handler: checks whether it can handle a transaction item, then handles it asynchronously
 * with a cheque-update predicate.
 */
using Loyalty.Mobile.ViewModels.Buys;
using System;
using System.Threading.Tasks;

namespace Loyalty.Mobile.ViewModels.Abstract
{
    public interface IBonusDetailHandler
    {
        int Order { get; }
        bool IsHandlingAvailable(ITransactionItem item);
        Task HandleAsync(ITransactionItem item, Func<ChequeViewModel, bool> isChequeUpdatedFunc);
    }
}
