using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace TravelMate
{
    /// <summary>
    /// One day of a forecast; Low and High are strings, so comparing them would compare text, not
    /// numbers.
    /// </summary>
    public class WeatherForecast
    {
        /// <summary>
        /// Day of the week
        /// </summary>
        public String Day_of_week { get; set; }

        /// <summary>
        /// Low temperature
        /// </summary>
        public String Low { get; set; }

        /// <summary>
        /// High temperature
        /// </summary>
        public String High { get; set; }

        /// <summary>
        /// Weather Condition
        /// </summary>
        public String Condition { get; set; }

        /// <summary>
        /// Image to go with the condition
        /// </summary>
        public String Icon { get; set; }

        public WeatherForecast()
        {
        }

        public WeatherForecast(String day_of_week, String low, String high, String condition, String icon)
        {
            Day_of_week = day_of_week;
            Low = low;
            High = high;
            Condition = condition;
            Icon = icon;
        }
    }
}
