/*
 * Fixed wish-list section header for gotten items, with Id -1 and a localized title.
 */
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.Resources;

namespace Loyalty.Mobile.ViewModels.WishList
{
    public class GottenHeaderViewModel : IWishItem
    {
        public long? Id { get; } = -1;
        public string Title { get; } = AppResources.GotItemsTitle;
    }
}
