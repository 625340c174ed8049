/*
 * Item with a nullable long id and a title.
 */
namespace Loyalty.Mobile.ViewModels.Abstract
{
    public interface IWishItem
    {
        long? Id { get; }

        string Title { get; }
    }
}
