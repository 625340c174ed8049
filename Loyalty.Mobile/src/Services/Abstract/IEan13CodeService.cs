/*
 * Barcode service type for EAN-13 that adds nothing to IBarcodeService.
 */
namespace Loyalty.Mobile.Services.Abstract
{
    public interface IEan13CodeService : IBarcodeService
    {
    }
}
