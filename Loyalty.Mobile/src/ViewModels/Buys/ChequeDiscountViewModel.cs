/*
 * Plain holder for a cheque's discount as money, bonus and amount values, with no logic.
 */
namespace Loyalty.Mobile.ViewModels.Buys
{
    public class ChequeDiscountViewModel
    {
        public ChequeDiscountViewModel()
        {
        }

        public virtual decimal Money { get; set; }
        public virtual decimal Bonus { get; set; }
        public virtual decimal Amount { get; set; }
    }
}
