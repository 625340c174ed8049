/*
 * Application class that sets up Shiny and the Firebase push plugin before any activity starts.
 */
using Android.App;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Loyalty.Mobile.JALLEVIO.Droid;
using Loyalty.Mobile.StaticMethods;
using Plugin.FirebasePushNotification;
using Shiny;
using Shiny.Notifications;

namespace Loyalty.Mobile.JALLEVIO.Droid
{
    [Application]
    public class MainApplication : Application
    {
        public MainApplication(System.IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {}

        public override void OnCreate()
        {
            // Shiny is initialised before base.OnCreate.
            Shiny.AndroidExtensions.ShinyOnCreate(this, new ShinyStartup());
            base.OnCreate();
            FirebasePushNotificationManager.IconResource = Resources.GetIdentifier("ic_push", "drawable", PackageName);
            AndroidOptions.DefaultSmallIconResourceName = "ic_push";
            AndroidOptions.DefaultLaunchActivityFlags = AndroidActivityFlags.ClearTop;
            FirebasePushNotificationManager.SoundUri = RingtoneManager.GetDefaultUri(RingtoneType.Notification);
            // From API 26 on, notifications need a channel, so its id and name are taken from
            // string resources.
            if (Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.O)
            {
                FirebasePushNotificationManager.DefaultNotificationChannelId = Resources.GetText(Resource.String.app_name);
                FirebasePushNotificationManager.DefaultNotificationChannelName = Resources.GetText(Resource.String.app_name_desc);
            }
            // Initialize is called only after the icon, sound and channel properties are set.
            FirebasePushNotificationManager.Initialize(this, false, true, true);
            CrossFirebasePushNotification.Current.OnNotificationReceived += CurrentOnNotificationReceived;
        }

        /// <summary>
        /// A local notification is shown for incoming push data only when no Forms main page exists
        /// yet.
        /// </summary>
        private void CurrentOnNotificationReceived(object source, FirebasePushNotificationDataEventArgs e)
        {
            if (Xamarin.Forms.Application.Current?.MainPage == null)
                StaticLocalNotification.DisplayNotification(e.Data);
        }
    }
}
