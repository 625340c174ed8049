using Loyalty.Mobile.Enums;
using Loyalty.Mobile.Services.Abstract;

[assembly: Xamarin.Forms.Dependency(typeof(Loyalty.Mobile.JALLEVIO.Droid.DependencyServices.Code128CodeService))]
namespace Loyalty.Mobile.JALLEVIO.Droid.DependencyServices
{
    /// <summary>
    /// Draws member codes as Code128, a wide rectangle rather than a square.
    /// </summary>
    public class Code128CodeService : BarcodeService, ICode128CodeService
    {
        public Code128CodeService()
        {
            CodeFormat = CodeFormat.CODE_128;
            IsResultSquare = false;
        }
    }
}
