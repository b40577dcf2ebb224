// Stand-in for the old Google weather service: /ig/api?weather=L gives, for the known city whose
// name L holds, the current conditions and four days from today in the city's units; for no known
// city, a problem_cause.
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace GoogleApis
{
    static class Weather
    {
        public static XElement Answer(NameValueCollection query)
        {
            string location = (query["weather"] ?? "").ToLowerInvariant();
            XElement city = Data.Load("weather.xml").Elements("city").FirstOrDefault(c => location.Contains(((string)c.Attribute("name")).ToLowerInvariant()));
            if (city == null)
            {
                return new XElement("xml_api_reply", new XAttribute("version", "1"), new XElement("weather", Field("problem_cause", "")));
            }
            bool us = (string)city.Attribute("units") == "US";
            XElement now = city.Element("now");
            double kmh = (double)now.Attribute("wind_kmh");
            return new XElement("xml_api_reply", new XAttribute("version", "1"), new XElement("weather",
                new XElement("forecast_information",
                    Field("city", (string)city.Attribute("display")),
                    Field("forecast_date", DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)),
                    Field("unit_system", (string)city.Attribute("units"))),
                new XElement("current_conditions",
                    Field("condition", (string)now.Attribute("condition")),
                    Field("temp_f", Fahrenheit((double)now.Attribute("temp"))),
                    Field("temp_c", (string)now.Attribute("temp")),
                    Field("humidity", "Humidity: " + (string)now.Attribute("humidity") + "%"),
                    Field("icon", Icon(now)),
                    Field("wind_condition", "Wind: " + (string)now.Attribute("wind") + " at " + (us ? Round(kmh / 1.609344) + " mph" : kmh + " km/h"))),
                city.Elements("day").Select((day, i) => new XElement("forecast_conditions",
                    Field("day_of_week", DateTime.Today.AddDays(i).ToString("ddd", CultureInfo.InvariantCulture)),
                    Field("low", us ? Fahrenheit((double)day.Attribute("low")) : (string)day.Attribute("low")),
                    Field("high", us ? Fahrenheit((double)day.Attribute("high")) : (string)day.Attribute("high")),
                    Field("icon", Icon(day)),
                    Field("condition", (string)day.Attribute("condition"))))));
        }

        static XElement Field(string name, string data)
        {
            return new XElement(name, new XAttribute("data", data));
        }

        static string Icon(XElement conditions)
        {
            return "/ig/images/weather/" + ((string)conditions.Attribute("condition")).ToLowerInvariant().Replace(' ', '_') + ".gif";
        }

        static string Fahrenheit(double celsius)
        {
            return Round(celsius * 1.8 + 32);
        }

        static string Round(double value)
        {
            return Math.Round(value, MidpointRounding.AwayFromZero).ToString(CultureInfo.InvariantCulture);
        }
    }
}
