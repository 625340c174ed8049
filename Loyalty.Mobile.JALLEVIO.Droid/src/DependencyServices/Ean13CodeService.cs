/*
 * Registers an EAN-13 barcode generator with the dependency service; it reuses BarcodeService's
 * drawing and produces a non-square image.
 */
using Loyalty.Mobile.Enums;
using Loyalty.Mobile.Services.Abstract;

[assembly: Xamarin.Forms.Dependency(typeof(Loyalty.Mobile.JALLEVIO.Droid.DependencyServices.Ean13CodeService))]
namespace Loyalty.Mobile.JALLEVIO.Droid.DependencyServices
{
    public class Ean13CodeService: BarcodeService, IEan13CodeService
    {
        public Ean13CodeService()
        {
            CodeFormat = CodeFormat.EAN_13;
            IsResultSquare = false; 
        }
    }
}
