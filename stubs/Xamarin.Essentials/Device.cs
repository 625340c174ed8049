// Stand-in for the Xamarin.Essentials package (its netstandard build throws; on a phone its
// Android build does this work): permissions, location and launching other apps, as the app
// calls them. Distances are really computed; the device parts are plain: a
// permission is granted when asked for, no location is known, and what other apps would open is printed.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Disabled,
        Granted,
        Restricted
    }

    public static class Permissions
    {
        public abstract class BasePermission
        {
        }

        public class LocationWhenInUse : BasePermission
        {
        }

        public class Camera : BasePermission
        {
        }

        static readonly System.Collections.Concurrent.ConcurrentDictionary<Type, bool> Granted = new System.Collections.Concurrent.ConcurrentDictionary<Type, bool>();

        /// <summary>Granted once the user was asked for it (in this run); Denied before.</summary>
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() =>
            Task.FromResult(Granted.ContainsKey(typeof(TPermission)) ? PermissionStatus.Granted : PermissionStatus.Denied);

        /// <summary>The user grants what is asked for: Granted.</summary>
        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
        {
            Granted[typeof(TPermission)] = true;
            return Task.FromResult(PermissionStatus.Granted);
        }
    }

    public enum DistanceUnits
    {
        Kilometers
    }

    public class Location
    {
        const double EarthRadiusKilometers = 6371.0;

        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        /// <summary>The great-circle (haversine) distance between two points.</summary>
        public static double CalculateDistance(Location locationStart, Location locationEnd, DistanceUnits units)
        {
            double Radians(double degrees) => degrees * Math.PI / 180.0;
            var dLat = Radians(locationEnd.Latitude - locationStart.Latitude);
            var dLon = Radians(locationEnd.Longitude - locationStart.Longitude);
            var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2)
                    + Math.Cos(Radians(locationStart.Latitude)) * Math.Cos(Radians(locationEnd.Latitude))
                    * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return EarthRadiusKilometers * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }
    }

    public static class Geolocation
    {
        /// <summary>This device has no location fix: null.</summary>
        public static Task<Location> GetLastKnownLocationAsync() => Task.FromResult<Location>(null);
    }

    public enum NavigationMode
    {
        None,
        Driving
    }

    public class MapLaunchOptions
    {
        public string Name { get; set; }

        public NavigationMode NavigationMode { get; set; }
    }

    /// <summary>Opens the maps app: here, what it would show is printed.</summary>
    public static class Map
    {
        public static Task OpenAsync(Location location, MapLaunchOptions options)
        {
            Console.WriteLine($"[maps] {location.Latitude},{location.Longitude} {options?.Name} ({options?.NavigationMode})");
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// Hands a URI (tel:, market:, https:, ...) to the app that opens it: here the URI is printed.
    /// Any absolute URI can be opened.
    /// </summary>
    public static class Launcher
    {
        public static Task OpenAsync(string uri) => OpenAsync(new Uri(uri));

        public static Task OpenAsync(Uri uri)
        {
            Console.WriteLine($"[launcher] {uri}");
            return Task.CompletedTask;
        }

        public static Task<bool> CanOpenAsync(string uri) =>
            Task.FromResult(Uri.TryCreate(uri, UriKind.Absolute, out _));

        public static async Task<bool> TryOpenAsync(string uri)
        {
            if (!await CanOpenAsync(uri).ConfigureAwait(false))
                return false;
            await OpenAsync(uri).ConfigureAwait(false);
            return true;
        }
    }

    /// <summary>Opens a page in the browser: here its address is printed.</summary>
    public static class Browser
    {
        public static Task OpenAsync(string uri)
        {
            Console.WriteLine($"[browser] {uri}");
            return Task.CompletedTask;
        }
    }
}
