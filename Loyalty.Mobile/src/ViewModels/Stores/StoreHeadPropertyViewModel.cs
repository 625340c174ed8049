/*
 * Extends StorePropertyViewModel with a settable reference to a StoreViewModel.
 */
namespace Loyalty.Mobile.ViewModels.Stores
{
    public class StoreHeadPropertyViewModel : StorePropertyViewModel
    {
        public StoreViewModel StoreViewModel { get; set; }
    }
}
