/*
 * Gives shared code the Android screen size, a way to end the process and toast messages, through
 * the Xamarin.Forms dependency service. Screen sizes come from the system display metrics, divided
 * by density so they are in density-independent units.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using Android.Widget;
using Android.Content.Res;
using Loyalty.Mobile.Services.Abstract;

[assembly: Xamarin.Forms.Dependency(typeof(Loyalty.Mobile.JALLEVIO.Droid.DependencyServices.ApplicationService))]
namespace Loyalty.Mobile.JALLEVIO.Droid.DependencyServices
{
    [Android.Runtime.Preserve(AllMembers = true)]
    internal class ApplicationService : IApplicationService
    {
        public double GetMainPageHeight()
        {
            DisplayMetrics displayMetrics = Android.Content.Res.Resources.System.DisplayMetrics;

            // Pixels divided by density give dp; for example, 1920 px at density 3.0 returns 640.
            return (displayMetrics.HeightPixels / displayMetrics.Density);
        }

        public double GetMainPageWidth()
        {
            DisplayMetrics displayMetrics = Android.Content.Res.Resources.System.DisplayMetrics;

            return (displayMetrics.WidthPixels / displayMetrics.Density);
        }

        public void ExitApplication()
        {
            // Ends the app by killing its own process at once instead of finishing the activity.
            Process.KillProcess(Process.MyPid());
        }

        public void ShowToast(string text)
        {
            Android.Content.Context context = Android.App.Application.Context;
            Toast.MakeText(context, text, ToastLength.Long).Show();
        }
    }
}
