// Stand-in for the Xamarin.Forms.Maps package (not served here): the Map, Pin, Position and
// MapClickedEventArgs members the app calls, as plain views and values (no map is drawn here).
using System;
using System.Collections.Generic;

namespace Xamarin.Forms.Maps
{
    public class Map : View
    {
        /// <summary>Whether the user's own position is shown on the map.</summary>
        public bool IsShowingUser { get; set; }

        public IList<Pin> Pins { get; } = new List<Pin>();
    }

    public class Pin : Element
    {
        public string Label { get; set; }

        public string Address { get; set; }

        public Position Position { get; set; }
    }

    /// <summary>A point in degrees; two positions are equal when both coordinates are.</summary>
    public struct Position : IEquatable<Position>
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }

        public bool Equals(Position other) => Latitude.Equals(other.Latitude) && Longitude.Equals(other.Longitude);

        public override bool Equals(object obj) => obj is Position other && Equals(other);

        public override int GetHashCode() => (Latitude, Longitude).GetHashCode();

        public static bool operator ==(Position left, Position right) => left.Equals(right);

        public static bool operator !=(Position left, Position right) => !left.Equals(right);
    }

    public class MapClickedEventArgs : EventArgs
    {
    }
}
