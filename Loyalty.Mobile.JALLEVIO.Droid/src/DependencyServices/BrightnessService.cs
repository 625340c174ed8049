/*
 * Lets shared code read and set the brightness and keep-screen-on flag of the main activity's
 * window; both calls need MainActivity.Instance to be set first.
 */
using Android.Views;
using Loyalty.Mobile.Services.Abstract;

[assembly: Xamarin.Forms.Dependency(typeof(Loyalty.Mobile.JALLEVIO.Droid.DependencyServices.BrightnessService))]
namespace Loyalty.Mobile.JALLEVIO.Droid.DependencyServices
{
    public class BrightnessService : IBrightnessService
    {
        #region -- IBrightnessService implementation --

        public float GetCurrentBrightness()
        {
            // A negative value means the window follows the system brightness; otherwise the value
            // lies from 0 to 1.
            return MainActivity.Instance.Window.Attributes.ScreenBrightness;
        }

        public void SetBrightness(float brightness, bool keepScreenOn)
        {
            Window window = MainActivity.Instance.Window;
            WindowManagerLayoutParams attributes = new WindowManagerLayoutParams();

            attributes.CopyFrom(window.Attributes);
            attributes.ScreenBrightness = brightness;
            // Assigning a new attributes object to the window is what makes it apply the change.
            window.Attributes = attributes;

            if (keepScreenOn)
            {
                window.AddFlags(WindowManagerFlags.KeepScreenOn);
            }
            else
            {
                window.ClearFlags(WindowManagerFlags.KeepScreenOn);
            }
        }

        #endregion
    }
}
