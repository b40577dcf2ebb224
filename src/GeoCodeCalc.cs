/*
 * CalcDistance uses the haversine formula and scales the central angle 2·asin(√a) by the chosen
 * earth radius.
 */
using System;

namespace TravelMate
{
    /// <summary>
    /// Great-circle distance between two positions given in degrees.
    /// </summary>
    public static class GeoCodeCalc
    {
        private const double EarthRadiusInMiles = 3958.8;
        private const double EarthRadiusInKilometers = 6371.0;

        public static double CalcDistance(double lat1, double lng1, double lat2, double lng2, GeoCodeCalcMeasurement m)
        {
            // Every measurement other than Kilometers uses the mile radius, not only Miles.
            double radius = (m == GeoCodeCalcMeasurement.Kilometers) ? EarthRadiusInKilometers : EarthRadiusInMiles;
            double dLat = ToRadian(lat2 - lat1);
            double dLng = ToRadian(lng2 - lng1);
            double a = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(ToRadian(lat1)) * Math.Cos(ToRadian(lat2)) * Math.Pow(Math.Sin(dLng / 2), 2);
            // For example, (0,0) to (0,90) gives a = sin²45° = 0.5 and an angle of π/2, so about
            // 10007 km.
            return radius * 2 * Math.Asin(Math.Sqrt(a));
        }

        private static double ToRadian(double degrees)
        {
            return degrees * Math.PI / 180;
        }
    }
}
