// Stand-in for Google's geocoding service: /maps/api/geocode/xml?address=A finds the known
// addresses that hold every word of A; ?latlng=LAT,LNG gives the known addresses, nearest first.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace GoogleApis
{
    static class Geocoding
    {
        public static XElement Answer(NameValueCollection query)
        {
            IEnumerable<XElement> addresses = Data.Load("addresses.xml").Elements("address");
            if (query["address"] != null)
            {
                string[] words = Words(query["address"]);
                addresses = addresses.Where(address => !words.Except(Words((string)address.Attribute("formatted"))).Any());
            }
            else
            {
                double[] at = Data.Position(query["latlng"]);
                addresses = addresses.OrderBy(address => Data.Metres(at[0], at[1], Data.Lat(address), Data.Lng(address)));
            }
            // Results here carry only formatted_address and geometry, whereas Google's geocoding
            // results also list types and address components.
            List<XElement> results = addresses.Select(address => new XElement("result",
                new XElement("formatted_address", (string)address.Attribute("formatted")),
                Data.Geometry(address))).ToList();
            return new XElement("GeocodeResponse", new XElement("status", results.Count > 0 ? "OK" : "ZERO_RESULTS"), results);
        }

        static string[] Words(string text)
        {
            return Regex.Split(text.ToLowerInvariant(), "[^a-z0-9]+").Where(word => word != "").ToArray();
        }
    }
}
