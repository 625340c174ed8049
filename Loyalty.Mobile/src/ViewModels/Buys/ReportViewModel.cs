/*
 * Report totals returned as an ITransactionItem. The caption and currency sign are fixed at
 * construction, and the amounts are set afterwards.
 */
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.Resources;

namespace Loyalty.Mobile.ViewModels.Buys
{
    public class ReportViewModel : ITransactionItem
    {
        public decimal Amount { get; set; }
        public decimal AmountToPay { get; set; }
        public string AmountToPayCaption { get; }
        public decimal PaidMoney { get; set; }
        public string CurrencySign { get; }

        public ReportViewModel(string currencySign)
        {
            AmountToPayCaption = AppResources.ReportAmountToPayCaption;
            CurrencySign = currencySign;
        }
    }
}
