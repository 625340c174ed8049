/*
 * Locks the main activity to portrait, or releases the lock by setting Unspecified so the system
 * picks the orientation. Both calls need MainActivity.Instance to be set.
 */
using Android.Content.PM;
using Loyalty.Mobile.Services.Abstract;

namespace Loyalty.Mobile.DalriVel.Droid.DependencyServices
{
    class OrientationService : IOrientationService
    {
        public void SetPortrait()
        {
            MainActivity.Instance.RequestedOrientation = ScreenOrientation.Portrait;
        }

        public void SetLandscape()
        {
            MainActivity.Instance.RequestedOrientation = ScreenOrientation.Unspecified;
        }
    }
}
