/*
 * Barcode service type for QR codes that adds nothing to IBarcodeService.
 */
namespace Loyalty.Mobile.Services.Abstract
{
    public interface IQrCodeService : IBarcodeService
    {
    }
}
