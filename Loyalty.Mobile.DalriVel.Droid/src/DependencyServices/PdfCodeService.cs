/*
 * Configures the shared barcode base class to produce PDF417 codes with a non-square result.
 */
using Loyalty.Mobile.Enums;
using Loyalty.Mobile.Services.Abstract;

namespace Loyalty.Mobile.DalriVel.Droid.DependencyServices
{
    public class PdfCodeService : BarcodeService, IPdfCodeService
    {
        public PdfCodeService()
        {
            CodeFormat = CodeFormat.Pdf417;
            IsResultSquare = false;
        }

        /// <summary>
        /// A numeric level is used as an integer and anything else becomes 0, so "5" gives 5 and
        /// "high" gives 0.
        /// </summary>
        protected override object AdoptLevel(string level) =>
            int.TryParse(level, out var result)
                ? result
                : 0;
    }
}
