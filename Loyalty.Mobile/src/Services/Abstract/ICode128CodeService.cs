/*
 * Barcode service type that the Android Code128CodeService registers itself under.
 */
namespace Loyalty.Mobile.Services.Abstract
{
    public interface ICode128CodeService : IBarcodeService
    {
    }
}
