namespace Loyalty.Mobile.ViewModels.Abstract
{
    /// <summary>
    /// A bonus that the loyalty system itself accrued or wrote off, with no cheque.
    /// </summary>
    public interface ISystemBonus
    {
    }
}
