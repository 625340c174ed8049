/*
 * Configures the shared barcode base class to produce square QR codes.
 */
using Loyalty.Mobile.Enums;
using Loyalty.Mobile.Services.Abstract;

namespace Loyalty.Mobile.DalriVel.Droid.DependencyServices
{
	public class QrCodeService : BarcodeService, IQrCodeService
	{
		public QrCodeService()
		{
			CodeFormat = CodeFormat.QR;
			IsResultSquare = true;
		}
	}
}
