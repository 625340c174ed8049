// Stand-in for the Android parts of Shiny, Plugin.FirebasePushNotification (with Firebase),
// ZXing.Net.Mobile, Refractored.XamForms.PullToRefresh and Xamarin.Essentials (not here): what the
// head calls at start-up, and the ZXing writer that draws codes into a Bitmap with ZXing.Net.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Plugin.FirebasePushNotification;
using ZXing;
using ZXing.Common;
using ZXing.Rendering;

namespace Shiny
{
    public static class AndroidExtensions
    {
        public static void ShinyOnCreate(this Application application, ShinyStartup startup) => ShinyHost.Init(startup);

        public static void ShinyOnNewIntent(this Activity activity, Intent intent)
        {
        }

        public static void ShinyOnRequestPermissionsResult(this Activity activity, int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }
}

namespace Shiny.Notifications
{
    [Flags]
    public enum AndroidActivityFlags
    {
        None = 0,
        ClearTop = 67108864,
        NewTask = 268435456,
        SingleTop = 536870912
    }

    public static class AndroidOptions
    {
        public static string DefaultSmallIconResourceName { get; set; }

        public static AndroidActivityFlags DefaultLaunchActivityFlags { get; set; }
    }
}

namespace Plugin.FirebasePushNotification
{
    public static class FirebasePushNotificationManager
    {
        public static int IconResource { get; set; }

        public static Android.Net.Uri SoundUri { get; set; }

        public static string DefaultNotificationChannelId { get; set; }

        public static string DefaultNotificationChannelName { get; set; }

        /// <summary>Registers the device: with auto registration a push token is issued.</summary>
        public static void Initialize(Context context, bool resetToken, bool createDefaultNotificationChannel = true, bool autoRegistration = true)
        {
            // Unlike the real plugin, which gets the push token from Firebase, this stub makes up
            // a random GUID token. It does so only when auto registration is on and the current
            // instance is a PushNotificationReceiver, and it ignores the other arguments.
            if (autoRegistration && CrossFirebasePushNotification.Current is PushNotificationReceiver receiver)
                receiver.IssueToken(Guid.NewGuid().ToString("N"));
        }

        public static void ProcessIntent(Activity activity, Intent intent, bool enableDelayedResponse = true)
        {
        }
    }
}

namespace Firebase
{
    public class FirebaseApp : Java.Lang.Object
    {
        /// <summary>
        /// This stub returns a new object without reading any configuration, unlike Firebase, which
        /// sets up the default app from the app's settings.
        /// </summary>
        public static FirebaseApp InitializeApp(Context context) => new FirebaseApp();
    }
}

namespace ZXing.Mobile
{
    public static class MobileBarcodeScanner
    {
        public static void Initialize(Application app)
        {
        }
    }

    public class BarcodeWriter : BarcodeWriter<Bitmap>
    {
    }

    /// <summary>Draws the code's modules black on white, one pixel per matrix cell.</summary>
    public class BitmapRenderer : IBarcodeRenderer<Bitmap>
    {
        public Bitmap Render(BitMatrix matrix, BarcodeFormat format, string content) => Render(matrix, format, content, null);

        public Bitmap Render(BitMatrix matrix, BarcodeFormat format, string content, EncodingOptions options)
        {
            var pixels = new byte[matrix.Width * matrix.Height * 4];
            for (int y = 0; y < matrix.Height; y++)
                for (int x = 0; x < matrix.Width; x++)
                {
                    int i = (y * matrix.Width + x) * 4;
                    pixels[i] = pixels[i + 1] = pixels[i + 2] = matrix[x, y] ? (byte)0 : (byte)255;
                    pixels[i + 3] = 255;
                }
            return new Bitmap(matrix.Width, matrix.Height, pixels);
        }
    }
}

namespace ZXing.Net.Mobile.Android
{
    public static class PermissionsHandler
    {
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }
}

namespace Refractored.XamForms.PullToRefresh.Droid
{
    public class PullToRefreshLayoutRenderer
    {
        public static void Init()
        {
        }
    }
}

namespace Xamarin.Essentials
{
    public static class Platform
    {
        /// <summary>
        /// This is empty in this stub, whereas Xamarin.Essentials keeps the activity here for its
        /// later calls.
        /// </summary>
        public static void Init(Activity activity, Bundle bundle)
        {
        }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }
}
