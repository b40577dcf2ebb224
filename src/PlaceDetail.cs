/*
 * Carries a place's name, phone number, address and rating as plain strings. SearchMap fills one
 * per XML result and reads the first to build pushpin text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Xml.Serialization;

namespace TravelMate
{
    public class PlaceDetail
    {
        public String Name { get; set; }
        public String Formatted_phone_number { get; set; }
        public String Formatted_address { get; set; }
        /// <summary>
        /// Rating stays text; SearchMap stores an empty string when the reply has no rating
        /// element.
        /// </summary>
        public String Rating { get; set; }

        public PlaceDetail()
        {
        }

        public PlaceDetail(String name, String formatted_phone_number, String formatted_address, String rating)
        {
            Name = name;
            Formatted_phone_number = formatted_phone_number;
            Formatted_address = formatted_address;
            Rating = rating;
        }
    }
}
