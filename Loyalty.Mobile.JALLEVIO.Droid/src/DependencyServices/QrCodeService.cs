/*
 * Configures the shared barcode generator for QR codes and requests a square result; all other
 * behavior comes from the base barcode service.
 */
using Loyalty.Mobile.Enums;
using Loyalty.Mobile.Services.Abstract;

[assembly: Xamarin.Forms.Dependency(typeof(Loyalty.Mobile.JALLEVIO.Droid.DependencyServices.QrCodeService))]
namespace Loyalty.Mobile.JALLEVIO.Droid.DependencyServices
{
    public class QrCodeService : BarcodeService, IQrCodeService
    {
        public QrCodeService()
        {
            CodeFormat = CodeFormat.QR_CODE;
            IsResultSquare = true;
        }
    }
}
