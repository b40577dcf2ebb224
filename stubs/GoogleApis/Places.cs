// Stand-in for Google's Places service: /maps/api/place/search/xml finds the known places within
// the radius that have one of the types, or, for a keyword, whose tags the keyword holds or whose
// name holds the keyword, in data order; /maps/api/place/details/xml gives one place by reference.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace GoogleApis
{
    static class Places
    {
        public static XElement Search(NameValueCollection query)
        {
            double[] at = Data.Position(query["location"]);
            double radius = double.Parse(query["radius"], CultureInfo.InvariantCulture);
            string keyword = query["keyword"] == null ? null : query["keyword"].ToLowerInvariant();
            // All matches come back in one reply here, whereas Google's Place Search gives at most
            // 20 results per page.
            List<XElement> results = Data.Load("places.xml").Elements("place")
                .Where(place => Data.Metres(at[0], at[1], Data.Lat(place), Data.Lng(place)) <= radius)
                .Where(place => keyword == null
                    ? Split(place, "types", ' ').Intersect(query["types"].Split('|')).Any()
                    : Split(place, "tags", '|').Any(tag => keyword.Contains(tag)) || ((string)place.Attribute("name")).ToLowerInvariant().Contains(keyword))
                .Select(place => new XElement("result",
                    new XElement("name", (string)place.Attribute("name")),
                    new XElement("vicinity", string.Join(",", ((string)place.Attribute("address")).Split(',').Take(2))),
                    Data.Geometry(place),
                    new XElement("reference", (string)place.Attribute("reference")))).ToList();
            return new XElement("PlaceSearchResponse", new XElement("status", results.Count > 0 ? "OK" : "ZERO_RESULTS"), results);
        }

        public static XElement Details(NameValueCollection query)
        {
            XElement place = Data.Load("places.xml").Elements("place").FirstOrDefault(p => (string)p.Attribute("reference") == query["reference"]);
            if (place == null)
            {
                return new XElement("PlaceDetailsResponse", new XElement("status", "NOT_FOUND"));
            }
            // Details here carry only name, address, phone and rating, whereas Google's place
            // details also include geometry and other fields.
            return new XElement("PlaceDetailsResponse", new XElement("status", "OK"), new XElement("result",
                new XElement("name", (string)place.Attribute("name")),
                new XElement("formatted_address", (string)place.Attribute("address")),
                place.Attribute("phone") == null ? null : new XElement("formatted_phone_number", (string)place.Attribute("phone")),
                place.Attribute("rating") == null ? null : new XElement("rating", (string)place.Attribute("rating"))));
        }

        static string[] Split(XElement place, string attribute, char separator)
        {
            return ((string)place.Attribute(attribute)).Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
