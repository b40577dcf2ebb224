// Stand-in for the Google web services: the data set in data/ and the distance on the earth that
// the services compute their answers with.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GoogleApis
{
    static class Data
    {
        public static XElement Load(string file)
        {
            return XDocument.Load(Path.Combine(AppContext.BaseDirectory, "data", file)).Root;
        }

        /// <summary>
        /// "lat,lng" as two numbers.
        /// </summary>
        public static double[] Position(string text)
        {
            return text.Split(',').Select(part => double.Parse(part, CultureInfo.InvariantCulture)).ToArray();
        }

        public static double Lat(XElement element)
        {
            return (double)element.Attribute("lat");
        }

        public static double Lng(XElement element)
        {
            return (double)element.Attribute("lng");
        }

        /// <summary>
        /// Great-circle distance in metres.
        /// </summary>
        public static double Metres(double lat1, double lng1, double lat2, double lng2)
        {
            double rad = Math.PI / 180;
            double h = Math.Pow(Math.Sin((lat2 - lat1) * rad / 2), 2) + Math.Cos(lat1 * rad) * Math.Cos(lat2 * rad) * Math.Pow(Math.Sin((lng2 - lng1) * rad / 2), 2);
            return 2 * 6371000 * Math.Asin(Math.Sqrt(h));
        }

        /// <summary>
        /// Where the element is, as the services write it.
        /// </summary>
        public static XElement Geometry(XElement element)
        {
            return new XElement("geometry", new XElement("location",
                new XElement("lat", (string)element.Attribute("lat")),
                new XElement("lng", (string)element.Attribute("lng"))));
        }
    }
}
