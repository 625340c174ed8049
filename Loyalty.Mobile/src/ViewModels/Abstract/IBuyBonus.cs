namespace Loyalty.Mobile.ViewModels.Abstract
{
    /// <summary>
    /// A bonus that came with a purchase.
    /// </summary>
    public interface IBuyBonus
    {
    }
}
