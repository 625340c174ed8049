namespace Loyalty.Mobile.ViewModels.Abstract
{
    /// <summary>
    /// A bonus that was accrued.
    /// </summary>
    public interface IAccrualBonus
    {
    }
}
