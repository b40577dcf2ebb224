/*
 * Two distance units as enum values: Miles (0) and Kilometers (1).
 */
namespace TravelMate
{
    public enum GeoCodeCalcMeasurement
    {
        Miles,
        Kilometers
    }
}
