/*
 * Main Android activity that initialises the platform libraries and starts the Forms App with any
 * push data from the launching intent. It requests the notification permission on API 33 and later
 * and passes intents and permission results on to the push, Shiny and barcode libraries. Because
 * of SingleTask, a notification tap while the app is running arrives in OnNewIntent instead of
 * starting a new activity.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.OS;
using Loyalty.Mobile.CallaLor.Droid;
using Loyalty.Mobile.StaticMethods;
using Refractored.XamForms.PullToRefresh.Droid;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Plugin.FirebasePushNotification;
using Xamarin.Essentials;

namespace Loyalty.Mobile.JALLEVIO.Droid
{
    [Activity(Label = "@string/app_name", Icon = "@mipmap/ic_launcher", RoundIcon = "@mipmap/ic_launcher_round",
        Theme = "@style/MainTheme", MainLauncher = false, Exported = true,
        AlwaysRetainTaskState = true, LaunchMode = LaunchMode.SingleTask, ScreenOrientation = ScreenOrientation.Portrait,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode)]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        /// <summary>
        /// Set at the start of OnCreate, so it points at the most recently created activity.
        /// </summary>
        public static MainActivity Instance { get; private set; }

        /// <summary>
        /// Every read applies a default Configuration to the resources, so user settings carried in
        /// the configuration, such as font scale, are replaced by defaults.
        /// </summary>
        public override Android.Content.Res.Resources Resources
        {
            get
            {
                var config = new Android.Content.Res.Configuration();
                config.SetToDefaults();

                var res = base.Resources;
                base.Resources.UpdateConfiguration(config, res.DisplayMetrics);
                return res;
            }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            Instance = this;

            base.OnCreate(savedInstanceState);
            Platform.Init(this, savedInstanceState);
            ZXing.Mobile.MobileBarcodeScanner.Initialize(Application);
            Xamarin.Forms.Forms.Init(
                this, 
                savedInstanceState);
            Xamarin.FormsMaps.Init(this, savedInstanceState);
            PullToRefreshLayoutRenderer.Init();
            Firebase.FirebaseApp.InitializeApp(this);

            // The App is built before the permission request and intent processing, so it receives
            // the push data from the launch intent directly.
            LoadApplication(new App(GetPushData(Intent)));
            
            // Check if we're running on Android 13 (API level 33) or higher
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu)
            {
                // Check if your app already has the permission.
                if (CheckSelfPermission(Android.Manifest.Permission.PostNotifications) != 
                    Android.Content.PM.Permission.Granted)
                {
                    // Request permission.
                    RequestPermissions(new[] { Android.Manifest.Permission.PostNotifications }, DateTime.Now.Year);
                }
            }

            // Hands the launch intent to the push plugin so that a notification that opened the
            // app is processed.
            FirebasePushNotificationManager.ProcessIntent(this, Intent);

            Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(
                WindowSoftInputModeAdjust.Pan);
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            FirebasePushNotificationManager.ProcessIntent(this, intent);
            Shiny.AndroidExtensions.ShinyOnNewIntent(this, intent);

            // Push data from a reopening intent is passed with true, unlike the constructor path
            // used at launch.
            var pushData = GetPushData(intent);
            App.Instance.SetPushNotificationView(pushData, true);
        }

        /// <summary>
        /// A missing or non-numeric objectId gives null: "42" becomes 42 and "abc" becomes null.
        /// The chapter is returned as read and may be null.
        /// </summary>
        private (string chapter, long? objectId) GetPushData(Intent intent)
        {
            var objectIdIsParsed = long.TryParse(intent.GetStringExtra("objectId"), out var objectId);
            var chapter = intent.GetStringExtra("chapter");
            return (chapter, objectIdIsParsed ? objectId : null);
        }

        /// <summary>
        /// Because ConfigChanges includes UiMode, a switch of dark mode comes here without
        /// recreating the activity, so the theme is applied again.
        /// </summary>
        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            App.Instance.ApplyTheme();
        }
        
        /// <summary>
        /// Each library that may have asked for permissions gets the result before the base handler
        /// runs.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            Shiny.AndroidExtensions.ShinyOnRequestPermissionsResult(this, requestCode, permissions, grantResults);
            ZXing.Net.Mobile.Android.PermissionsHandler.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
