/*
 * Compares the installed app version with the version listed on its Google Play page, and opens
 * the app's store listing. The check downloads the English listing HTML and takes the first
 * bracketed two-part version from it. It returns true when that version cannot be found or parsed,
 * and throws when the HTTP status is not a success. Both methods build their URLs from the running
 * app's own package name.
 */
using System;
using System.Globalization;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Loyalty.Mobile.Services.Abstract;

namespace Loyalty.Mobile.DalriVel.Droid.DependencyServices
{
    class LatestVersionService : ILatestVersionService
    {
        /// <summary>
        /// Both store URLs use this value, read from the application context.
        /// </summary>
        string _packageName => Application.Context.PackageName;

        public async Task<bool> IsRunLatestVersionAsync(string packageName)
        {
            var url = $"https://play.google.com/store/apps/details?id={_packageName}&hl=en";
            using (var handler = new HttpClientHandler())
            {
                using (var client = new HttpClient(handler))
                {
                    using (var responseMsg = await client.GetAsync(url, HttpCompletionOption.ResponseContentRead))
                    {
                        if (!responseMsg.IsSuccessStatusCode)
                        {
                            throw new Exception("Error connecting to the Play Store. Url=" + url + ".");
                        }

                        var rawHtmlContent = responseMsg.Content is null ? null : await responseMsg.Content.ReadAsStringAsync();
                        // Removing quotes lets a quoted version match the pattern, for example
                        // [["2.5"]] becomes [[2.5]].
                        rawHtmlContent = rawHtmlContent?.Replace("\"", "");
                        // The pattern accepts only major.minor inside double brackets. A
                        // three-part value such as [[2.5.1]] does not match.
                        var versionMatch = Regex.Match(rawHtmlContent, @"\[\[\d+\.\d+\]\]");
                        var groupMatcher = versionMatch.Groups[0];
                        if (!groupMatcher.Success)
                        {
                            return true;
                        }

                        var installedVersionStr = Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, 0).VersionName.Trim();
                        // Brackets, spaces and dots are trimmed from both ends, so "[[2.5]]"
                        // becomes "2.5".
                        var publishedVersionStr = groupMatcher.Value.Trim(' ', '[', ']', '.');

                        // Version.TryParse needs at least two parts, so an installed "3" is parsed
                        // as "3.0". An installed "1.2.3" counts as newer than a published "1.2".
                        var parsedInstalledVersionSucceded = Version.TryParse(installedVersionStr.Contains(".") ? installedVersionStr : installedVersionStr + ".0", out var installedVersion);
                        var parsedPublishedVersionSucceded = Version.TryParse(publishedVersionStr, out var publishedVersion);
                        if (!parsedInstalledVersionSucceded || !parsedPublishedVersionSucceded)
                        {
                            return true;
                        }
                        
                        // Versions are compared part by part, so 1.10 counts as higher than 1.9.
                        return installedVersion >= publishedVersion;
                    }
                }
            }
        }

        public Task<bool> RedirectToMarketAsync(string packageName)
        {
            try
            {
                // This tries the Play Store app first. NewTask is needed because the activity is
                // started from the application context rather than from an activity.
                var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse($"market://details?id={_packageName}"));
                intent.SetPackage("com.android.vending");
                intent.SetFlags(ActivityFlags.NewTask);
                Application.Context.StartActivity(intent);
            }
            catch (ActivityNotFoundException)
            {
                // Falls back to the web listing, which any handler for https links can open.
                var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=" + _packageName));
                intent.SetFlags(ActivityFlags.NewTask);
                Application.Context.StartActivity(intent);
            }

            // Completes with true whenever one of the StartActivity calls does not throw.
            return Task.FromResult(true);
        }
    }
}
