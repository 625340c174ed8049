/*
 * Implements the device service for Android. It reports the platform as Android and returns a
 * device identifier that stays the same across calls. It also hides the soft keyboard for
 * whichever view has focus in the main activity, and reports the OS API level.
 */
using System;
using Android.App;
using Android.Preferences;
using Android.Provider;
using Android.Views.InputMethods;
using Loyalty.Mobile.Enums;
using Loyalty.Mobile.Services.Abstract;
using Application = Android.App.Application;

namespace Loyalty.Mobile.DalriVel.Droid.DependencyServices
{
    class DeviceService : IDeviceService
	{
		public PlatformTypes Platform => PlatformTypes.Android;

        /// <summary>
        /// Uses the system Android ID if it is non-empty, not just whitespace, and not the literal
        /// "unknown". Otherwise it uses a GUID stored in the default shared preferences under
        /// "device_token", creating and saving one on the first call. Later calls then return the
        /// same value until the app's data is cleared.
        /// </summary>
        public string GetDeviceToken()
        {
            var id = Settings.Secure.GetString(Application.Context.ContentResolver, Settings.Secure.AndroidId);
            if (!string.IsNullOrEmpty(id) && !string.IsNullOrEmpty(id.Trim()) && !id.Equals("unknown"))
            {
                return id;
            }

            var sharedPrefs = PreferenceManager.GetDefaultSharedPreferences(Application.Context);
            var deviceToken = sharedPrefs.GetString("device_token", string.Empty);
            if (!string.IsNullOrEmpty(deviceToken))
            {
                return deviceToken;
            }

            deviceToken = Guid.NewGuid()
                              .ToString();

            var editor = sharedPrefs.Edit();
            editor.PutString("device_token", deviceToken);
            // Apply updates the in-memory preferences at once and writes to disk in the
            // background, so the next call already sees the saved token.
            editor.Apply();

            return deviceToken;
        }

        /// <summary>
        /// Does nothing when there is no input method manager or no focused view. Both cases depend
        /// on MainActivity.Instance already being set.
        /// </summary>
        public void HideSoftInput()
        {
            var imm = (InputMethodManager)Application.Context.GetSystemService(Application.InputMethodService);
            if (imm == null)
            {
                return;
            }

            var currentFocus = MainActivity.Instance.CurrentFocus;
            if (currentFocus == null)
            {
                return;
            }

            imm.HideSoftInputFromWindow(currentFocus.WindowToken, HideSoftInputFlags.NotAlways);
            // Clearing focus on the decor view also removes focus from the edited view, so the
            // keyboard does not come back for it.
            MainActivity.Instance.Window.DecorView.ClearFocus();
        }

        public int GetApiVersion()
        {
            return (int)Android.OS.Build.VERSION.SdkInt;
        }

        public void ShowSettings()
        {
        }
    }
}
