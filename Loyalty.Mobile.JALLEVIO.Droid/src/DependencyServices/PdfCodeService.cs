/*
 * Configures the shared barcode generator for PDF417 codes, whose output need not be square.
 */
using Loyalty.Mobile.Enums;
using Loyalty.Mobile.Services.Abstract;

[assembly: Xamarin.Forms.Dependency(typeof(Loyalty.Mobile.JALLEVIO.Droid.DependencyServices.PdfCodeService))]
namespace Loyalty.Mobile.JALLEVIO.Droid.DependencyServices
{
    public class PdfCodeService : BarcodeService, IPdfCodeService
    {
        public PdfCodeService()
        {
            CodeFormat = CodeFormat.PDF_417;
            IsResultSquare = false;
        }

        /// <summary>
        /// Non-numeric levels become 0, so this returns an integer for any input.
        /// </summary>
        protected override object AdoptLevel(string level)
        {
            return int.TryParse(level, out int value) ? value : 0;
        }
    }
}
