/*
 * Holds a city name, forecast date and unit system as plain strings, set one by one through
 * properties or together through the three-argument constructor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace TravelMate
{
    public class WeatherInfo
    {
        public String City { get; set; }
        public String Forecast_date { get; set; }
        public String Unit_system { get; set; }

        public WeatherInfo()
        {
        }

        public WeatherInfo(String city, String forecast_date, String unit_system)
        {
            City = city;
            Forecast_date = forecast_date;
            Unit_system = unit_system;
        }
    }
}
