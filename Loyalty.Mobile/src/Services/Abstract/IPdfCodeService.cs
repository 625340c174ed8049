/*
 * Barcode service type for PDF codes that adds nothing to IBarcodeService.
 */
namespace Loyalty.Mobile.Services.Abstract
{
    public interface IPdfCodeService : IBarcodeService
    {
    }
}
