/*
 * Wraps Xamarin.Essentials permission checks and requests, generic over a BasePermission subtype
 * with a parameterless constructor, plus last-known location lookup.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Loyalty.Mobile.ViewModels.Abstract
{
    public interface IEssentials
    {
        Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : Permissions.BasePermission, new();
        Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : Permissions.BasePermission, new();
        Task<Location> GetLastKnownLocationAsync();
    }
}
