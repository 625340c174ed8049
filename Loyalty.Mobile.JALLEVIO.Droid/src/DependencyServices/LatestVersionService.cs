/*
 * Checks the store listing for a newer release and opens the app's store page.
 * IsRunLatestVersionAsync downloads the public details page for this package, pulls a two-part
 * version number out of it and compares it with the installed version name. RedirectToMarketAsync
 * opens the listing in the store app or, failing that, in a browser.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.Content;
using Android.Net;
using Loyalty.Mobile.Services.Abstract;
using System.Globalization;
using Android.App;
using System.Net.Http;

[assembly: Xamarin.Forms.Dependency(typeof(Loyalty.Mobile.JALLEVIO.Droid.DependencyServices.LatestVersionService))]
namespace Loyalty.Mobile.JALLEVIO.Droid.DependencyServices
{
    class LatestVersionService : ILatestVersionService
    {
        string _packageName => Application.Context.PackageName;

        /// <summary>
        /// Read once per type; an environment variable can point both the version check and the
        /// browser fallback at another host.
        /// </summary>
        static readonly string _storeUrl = System.Environment.GetEnvironmentVariable("LOYALTY_STORE_URL") ?? "https://play.google.com";

        public async Task<bool> IsRunLatestVersionAsync(string applicationId)
        {
            var url = $"{_storeUrl}/store/apps/details?id={_packageName}&hl=en";

            using var handler = new HttpClientHandler();

            using var client = new HttpClient(handler);
            using var responseMsg = await client.GetAsync(url, HttpCompletionOption.ResponseContentRead);

            // A failed request throws rather than reporting the app as current.
            if (!responseMsg.IsSuccessStatusCode)
                throw new Exception($"Error connecting to the Play Store. Url={url}.");

            var content = await responseMsg.Content?.ReadAsStringAsync();

            // Once quotes are removed, a version such as "2.3" in the page appears as [[2.3]]; if
            // no such token exists, the app is treated as current.
            var matchGroup = Regex.Match(content.Replace("\"", ""), @"\[\[\d+\.\d+\]\]").Groups[0];
            if (!matchGroup.Success)
                return true;

            // Versions are compared part by part, so 1.10 counts as higher than 1.9; a version
            // that does not parse counts as current.
            var installedVersionName = Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, 0).VersionName.Trim();
            // Version.TryParse needs at least two parts, so a name like 5 becomes 5.0; the store
            // token is stripped of brackets, spaces and dots before parsing.
            if (!Version.TryParse(installedVersionName.Contains(".") ? installedVersionName : installedVersionName + ".0",
                                 out Version versionInstalled) ||
                !Version.TryParse(matchGroup.Value.Trim(new[] { ' ', '[', ']', '.' }),
                                 out Version lastVersion))
                return true;

            return versionInstalled >= lastVersion;
        }

        public Task<bool> RedirectToMarketAsync(string applicationId)
        {
            try
            {
                var intent = new Intent(Intent.ActionView);
                intent.SetData(Android.Net.Uri.Parse($"market://details?id={_packageName}"));
                intent.SetPackage("com.android.vending");
                // NewTask is required when starting an activity from the application context
                // rather than from an activity.
                intent.SetFlags(ActivityFlags.NewTask);    
                Application.Context.StartActivity(intent);
            }
            catch (ActivityNotFoundException)
            {
                // Google Play app isn't installed in the device, open the site
                var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse($"{_storeUrl}/store/apps/details?id={_packageName}"));
                intent.SetFlags(ActivityFlags.NewTask);
                Application.Context.StartActivity(intent);
            }

            // Reports true whichever path opened the page.
            return Task.FromResult(true);
        }
    }
}
