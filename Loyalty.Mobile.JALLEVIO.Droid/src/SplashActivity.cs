/*
 * Launcher activity that shows the splash theme and, on each resume, starts MainActivity, copying
 * the "chapter" and "objectId" string extras from its own launch intent when that intent has any
 * extras. NoHistory keeps it out of the back stack, so returning from MainActivity does not land
 * on it.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Plugin.FirebasePushNotification;
using Xamarin.Forms.Platform.Android;
using Android.Content.PM;

namespace Loyalty.Mobile.JALLEVIO.Droid
{
    [Activity(Theme = "@style/MyTheme.Splash", MainLauncher = true, Exported = true
        , NoHistory = true, ScreenOrientation = ScreenOrientation.Portrait)]
    public class SplashActivity : FormsAppCompatActivity
    {

        protected override void OnResume()
        {
            base.OnResume();

            var mainIntent = new Intent(Android.App.Application.Context,typeof(MainActivity));
            // With no extras bundle, MainActivity starts without either key. A bundle missing a
            // key forwards null for that key.
            if (Intent.Extras != null)
            {
                mainIntent.PutExtra("chapter", Intent.Extras.GetString("chapter"));
                mainIntent.PutExtra("objectId", Intent.Extras.GetString("objectId"));
            }
            StartActivity(mainIntent);
            
        }
    }
}
