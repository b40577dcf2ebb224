using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace TravelMate
{
    /// <summary>
    /// Current weather values are kept as strings exactly as read, so no unit conversion or number
    /// parsing is done here.
    /// </summary>
    public class WeatherCurrent
    {
        /// <summary>
        /// Condition
        /// </summary>
        public String Condition { get; set; }
        /// <summary>
        /// Temp F
        /// </summary>
        public String Temp_f { get; set; }

        /// <summary>
        /// Temp C
        /// </summary>
        public String Temp_c { get; set; }

        /// <summary>
        /// Humidity
        /// </summary>
        public String Humidity { get; set; }

        /// <summary>
        /// The image associated with the condition
        /// </summary>
        public String Icon { get; set; }

        /// <summary>
        /// Wind condition
        /// </summary>
        public String Wind_condition { get; set; }

        public WeatherCurrent()
        {
        }

        public WeatherCurrent(string condition, string temp_f, string temp_c, string humidity, string icon, string wind_condition)
        {
            Condition = condition;
            // Sets Temp_c before Temp_f, unlike the parameter order; the properties do not depend
            // on each other, so the order does not matter.
            Temp_c = temp_c;
            Temp_f = temp_f;
            Humidity = humidity;
            Icon = icon;
            Wind_condition = wind_condition;
        }
    }
}
