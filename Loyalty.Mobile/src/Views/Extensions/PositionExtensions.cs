/*
 * Gives the great-circle distance in kilometres between two map positions using the spherical law
 * of cosines, working through statute miles.
 */
using System;
using Xamarin.Forms.Maps;

namespace Loyalty.Mobile.Views.Extensions
{
    public static class PositionExtensions
    {
        public static double KmDistanceTo(this Position startPosition, Position endPosition)
        {
            var lat1 = Math.PI * startPosition.Latitude / 180;
            var lat2 = Math.PI * endPosition.Latitude / 180;
            var theta = startPosition.Longitude - endPosition.Longitude;
            var radTheta = Math.PI * theta / 180;
            var cosine = Math.Sin(lat1) * Math.Sin(lat2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Cos(radTheta);
            // For equal or nearly antipodal points, rounding can push the cosine just past ±1, and
            // clamping keeps Acos from returning NaN.
            cosine = Math.Max(-1d, Math.Min(1d, cosine));
            // Degrees of arc times 60 gives nautical miles, and times 1.1515 gives statute miles;
            // one degree is about 69.09 miles, or 111.19 km.
            var dist = Math.Acos(cosine) *
                       180 / Math.PI * 60 * 1.1515;

            const double conversion = 1.609344;
            dist *= conversion;
            return dist;
        }
    }
}
