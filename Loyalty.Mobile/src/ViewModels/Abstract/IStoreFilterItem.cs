/*
 * Base store filter item that exposes only the SelectOnReturn flag.
 */
namespace Loyalty.Mobile.ViewModels.Abstract
{
    public interface IStoreFilterItem
    {
        bool SelectOnReturn { get; }
    }
}
