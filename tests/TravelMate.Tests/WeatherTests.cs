/*
 * Opens the weather page from the main page and checks its title, current condition, four forecast
 * rows and icons. A Seattle position shows Fahrenheit first and a Toronto address shows Celsius
 * first. The page must keep its defaults when no city is known or the reply holds no weather. The
 * two conversion methods are also tested on their own with rounding cases.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Xunit;

namespace TravelMate.Tests
{
    public class WeatherTests : PhoneTest
    {
        /// <summary>
        /// Expected multi-line texts join their lines with Environment.NewLine.
        /// </summary>
        static readonly string NL = Environment.NewLine;

        void OpenWeather()
        {
            // The wait ends once tbDay4, the last forecast row, has text.
            Do("tap hlbWeather", () => Phone.Page is Weather && Get<TextBlock>("tbDay4").Text != "");
        }

        string Icon(int row)
        {
            // The source must be a BitmapImage, and its URI is compared as the relative path it
            // was given.
            return ((BitmapImage)Get<Image>("image" + row).Source).UriSource.OriginalString;
        }

        string Day(int row)
        {
            // Row 1 is today, row 2 tomorrow, and so on, as a three-letter English day name
            // whatever the current culture, e.g. "Mon".
            return DateTime.Today.AddDays(row - 1).ToString("ddd", CultureInfo.InvariantCulture);
        }

        [Fact]
        public void SeattleShowsNowAndFourDaysInFahrenheitThenCelsius()
        {
            Start(true, "47.6097,-122.3331");
            Assert.True(Phone.Run(() => (Phone.App.MyLocation ?? "") != ""));
            OpenWeather();

            Assert.Equal("Seattle, WA", Get<TextBlock>("PageTitle").Text);
            // The current line holds the condition, two spaces, Fahrenheit then Celsius, then the
            // wind on a new line.
            Assert.Equal("Mostly Cloudy  48 F / 9 C" + NL + "Wind: S at 8 mph", Get<TextBlock>("tbCondition0").Text);
            Assert.Equal("/Images/mostly_cloudy.png", Icon(0));
            Assert.Equal(new[] { Day(1), Day(2), Day(3), Day(4) }, Enumerable.Range(1, 4).Select(i => Get<TextBlock>("tbDay" + i).Text));
            // Forecast rows give low | high in Fahrenheit and then in Celsius, with trailing
            // spaces; 41 F is 5 C and 48 F is 9 C.
            Assert.Equal("Rain" + NL + "41 F  | 48 F      5 C  | 9 C ", Get<TextBlock>("tbCondition1").Text);
            Assert.Equal("Mostly Sunny" + NL + "36 F  | 45 F      2 C  | 7 C ", Get<TextBlock>("tbCondition4").Text);
            Assert.Equal(new[] { "/Images/rain.png", "/Images/chance_of_rain.png", "/Images/partly_cloudy.png", "/Images/mostly_sunny.png" }, Enumerable.Range(1, 4).Select(Icon));
        }

        [Fact]
        public void TorontoShowsCelsiusFirst()
        {
            // Location is stored as off, so the address is typed in instead of coming from GPS.
            Start(false);
            Do("tap btnLocation");
            Do("type tbLocation 100 Queen St W, Toronto");
            Do("tap btnSet", () => Phone.Page is MainPage);
            OpenWeather();

            Assert.Equal("Toronto, ON", Get<TextBlock>("PageTitle").Text);
            // Celsius comes first here: -7 C becomes 19 F (19.4) and -2 C becomes 28 F (28.4).
            Assert.Equal("Snow" + NL + "-7 C  | -2 C      19 F  | 28 F ", Get<TextBlock>("tbCondition1").Text);
            Assert.Equal("/Images/cloudy.png", Icon(2));
        }

        [Fact]
        public void NoKnownCityOrAReplyWithNoWeatherKeepsThePageDefaults()
        {
            Start(null);
            Do("tap hlbWeather");
            Phone.Run();
            AssertDefaults();

            // A reply that is only an empty xml_api_reply element stands for a reply with no
            // weather; Dispose points the network back afterwards.
            ServiceAnswers(200, "<xml_api_reply version=\"1\"/>");
            // Going back and reopening makes the page load again against the new reply.
            Do("back");
            Do("tap hlbWeather");
            Phone.Run();
            AssertDefaults();
        }

        void AssertDefaults()
        {
            Assert.IsType<Weather>(Phone.Page);
            Assert.Equal("Weather", Get<TextBlock>("PageTitle").Text);
            Assert.Equal("Now", Get<TextBlock>("tbDay0").Text);
            Assert.Equal("", Get<TextBlock>("tbCondition0").Text);
            Assert.Null(Get<Image>("image0").Source);
        }

        [Fact]
        public void ConversionsRoundToWholeDegrees()
        {
            Weather page = new Weather();

            // Results are rounded to the nearest whole degree, not cut off: 21 C is 69.8 F, giving
            // "70", and 33 F is 0.56 C, giving "1".
            Assert.Equal("70", page.ConvertCelsiusToFahrenheit(21));
            Assert.Equal("1", page.ConvertFahrenheitToCelsius(33));
        }
    }
}
