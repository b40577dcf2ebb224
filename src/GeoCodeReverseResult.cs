/*
 * Holds one formatted address string, with only an empty constructor.
 */
using System;

namespace TravelMate
{
    class GeoCodeReverseResult
    {
        public String Formatted_Address { get; set; }

        public GeoCodeReverseResult()
        {
        }
    }
}
