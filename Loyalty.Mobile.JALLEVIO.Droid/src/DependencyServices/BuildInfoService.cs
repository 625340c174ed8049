/*
 * Reads the installed package's version name and version code from the Android package manager,
 * and opens or checks resources embedded in the executing assembly. Both resource methods build
 * the same full name: MainActivity's namespace, a dot, then the short name. Callers therefore pass
 * only the short name.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content.PM;
using Loyalty.Mobile.Services.Abstract;

[assembly: Xamarin.Forms.Dependency(typeof(Loyalty.Mobile.JALLEVIO.Droid.DependencyServices.BuildInfoService))]
namespace Loyalty.Mobile.JALLEVIO.Droid.DependencyServices
{
    [Android.Runtime.Preserve(AllMembers = true)]
    internal class BuildInfoService : IBuildInfoService
    {
        #region -- IBuildInfoService implementation --

        public string GetVersion()
        {
            var context = Application.Context;
            // Flags 0 asks for basic package info only, and both version methods repeat this
            // lookup on every call.
            PackageInfo info = context.PackageManager.GetPackageInfo(context.PackageName, 0);
            return info.VersionName;
        }

        public int GetBuild()
        {
            var context = Application.Context;
            PackageInfo info = context.PackageManager.GetPackageInfo(context.PackageName, 0);
            return info.VersionCode;
        }

        /// <summary>
        /// Resource names are prefixed with MainActivity's namespace; returns null when no resource
        /// has that name.
        /// </summary>
        public Stream GetResourceStream(string resourceName)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            return assembly.GetManifestResourceStream(typeof(MainActivity).Namespace + "." + resourceName);
        }

        public bool IsResourceExist(string resourceName)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();

            string[] resourceNames = assembly.GetManifestResourceNames();

            // The match is ordinal and case-sensitive on the full name, so "a.png" matches only a
            // resource named exactly with the namespace prefix followed by ".a.png".
            return resourceNames.Any(x => x == (typeof(MainActivity).Namespace + "." + resourceName));
        }
        #endregion
    }
}
