/*
 * Switches the main activity between a locked portrait orientation and letting the system choose.
 */
using Android.App;
using Android.Content.PM;
using Loyalty.Mobile.Services.Abstract;

[assembly: Xamarin.Forms.Dependency(typeof(Loyalty.Mobile.JALLEVIO.Droid.DependencyServices.OrientationService))]
namespace Loyalty.Mobile.JALLEVIO.Droid.DependencyServices
{
    class OrientationService : IOrientationService
    {
        public void SetPortrait()
        {
            (MainActivity.Instance as Activity).RequestedOrientation = ScreenOrientation.Portrait;
        }

        /// <summary>
        /// Landscape is not forced: Unspecified leaves the orientation choice to the system.
        /// </summary>
        public void SetLandscape()
        {
            (MainActivity.Instance as Activity).RequestedOrientation = ScreenOrientation.Unspecified;
        }
    }
}
