/*
 * Declares an empty view model with only a parameterless constructor.
 */
namespace Loyalty.Mobile.ViewModels.CardBarcodeViewModel
{
    public class CardBarcodeViewModel
    {
        public CardBarcodeViewModel()
        {
        }
    }
}
