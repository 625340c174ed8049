/*
 * Barcode symbologies, used by OneTimeCodeModel, IBarcodeService and ICustomerProvider.
 */
namespace Loyalty.Mobile.Enums
{
    public enum CodeFormat
    {
        EAN_13,
        PDF_417,
        QR_CODE,
        CODE_128
    }
}
