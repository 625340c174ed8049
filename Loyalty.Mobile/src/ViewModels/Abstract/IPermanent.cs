/*
 * A single flag for whether an item is permanent; tabs and properties extend it.
 */
namespace Loyalty.Mobile.ViewModels.Abstract
{
    public interface IPermanent
    {
        bool IsPermanent { get; }
    }
}
