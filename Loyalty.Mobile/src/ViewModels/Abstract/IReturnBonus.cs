namespace Loyalty.Mobile.ViewModels.Abstract
{
    /// <summary>
    /// A bonus that came with a return.
    /// </summary>
    public interface IReturnBonus
    {
    }
}
