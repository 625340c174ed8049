namespace Loyalty.Mobile.ViewModels.Abstract
{
    /// <summary>
    /// An item of the purchase and bonus history: a cheque, a bonus or a period report.
    /// </summary>
    public interface ITransactionItem
    {
    }
}
