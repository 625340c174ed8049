/*
 * Gives shared code Android device facts and actions: a stable device identifier, hiding the
 * keyboard and the OS API level. The identifier prefers the system Android ID and otherwise falls
 * back to a generated GUID kept in the default shared preferences, so it stays the same across
 * launches.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Preferences;
using Android.Views.InputMethods;
using Loyalty.Mobile.Enums;
using Loyalty.Mobile.Services.Abstract;

[assembly: Xamarin.Forms.Dependency(typeof(Loyalty.Mobile.JALLEVIO.Droid.DependencyServices.DeviceService))]
namespace Loyalty.Mobile.JALLEVIO.Droid.DependencyServices
{
    internal class DeviceService : IDeviceService
    {
        #region -- IDeviceService implementation --

        public PlatformTypes Platform => PlatformTypes.Android;

        public string GetDeviceToken()
        {
            string androidId = Android.Provider.Settings.Secure.GetString(Application.Context.ContentResolver, Android.Provider.Settings.Secure.AndroidId);
            // Blank values and the literal "unknown" count as missing and trigger the fallback.
            if (androidId != null && !string.IsNullOrEmpty(androidId.Trim()) && !androidId.Equals("unknown"))
            {
                return androidId;
            }

            ISharedPreferences preferences = PreferenceManager.GetDefaultSharedPreferences(Application.Context);
            string retVal = preferences.GetString("device_token", string.Empty);
            if (!string.IsNullOrEmpty(retVal))
            {
                return retVal;
            }

            retVal = Guid.NewGuid().ToString();

            ISharedPreferencesEditor editor = preferences.Edit();
            editor.PutString("device_token", retVal);
            // Apply writes to disk in the background, but the in-memory preferences already hold
            // the new value for later calls.
            editor.Apply();

            return retVal;
        }

        public void HideSoftInput()
        {
            if (!(Application.Context.GetSystemService(Context.InputMethodService) is InputMethodManager inputMethodManager))
            {
                return;
            }

            var currentFocus = ((Android.App.Activity)MainActivity.Instance).CurrentFocus;
            // Hiding the keyboard needs the window token of the focused view, so with nothing
            // focused the call does nothing.
            if (currentFocus == null)
            {
                return;
            }

            inputMethodManager.HideSoftInputFromWindow(currentFocus.WindowToken, HideSoftInputFlags.NotAlways);

            ((Android.App.Activity)MainActivity.Instance).Window.DecorView.ClearFocus();
        }

        public int GetApiVersion()
        {
            // Returns the SDK level number, for example 29 on Android 10.
            var version = (int)Android.OS.Build.VERSION.SdkInt;
            return version;
        }

        public void ShowSettings()
        {
        }
        #endregion
    }
}
