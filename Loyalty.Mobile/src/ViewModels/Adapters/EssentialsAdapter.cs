/*
 * Forwards permission status checks, permission requests and last-known location lookups straight
 * to the Xamarin.Essentials static Permissions and Geolocation classes, exposing them through the
 * IEssentials interface so callers can hold an instance instead of calling the statics.
 */
using Loyalty.Mobile.ViewModels.Abstract;
using Xamarin.Essentials;

namespace Loyalty.Mobile.ViewModels.Adapters
{
    public class EssentialsAdapter : IEssentials
    {
        public System.Threading.Tasks.Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : Xamarin.Essentials.Permissions.BasePermission, new () 
        {
            return Xamarin.Essentials.Permissions.CheckStatusAsync<TPermission>();
        }

        public System.Threading.Tasks.Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : Xamarin.Essentials.Permissions.BasePermission, new()
        {
            return Xamarin.Essentials.Permissions.RequestAsync<TPermission>();
        }

        public System.Threading.Tasks.Task<Location> GetLastKnownLocationAsync()
        {
            return Xamarin.Essentials.Geolocation.GetLastKnownLocationAsync();
        }
    }
}
