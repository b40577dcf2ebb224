/*
 * Checks the app's start-up: the main page's texts, range choices, links and buttons when no
 * setting is stored. It also checks the prompt shown while GPS is off and the recovery once a
 * position exists, and that the settings switch writes EnableLocation to isolated storage at each
 * toggle. A known equator case checks the distance formula.
 */
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Xunit;

namespace TravelMate.Tests
{
    public class StartTests : PhoneTest
    {
        [Fact]
        public void StartShowsMainPageWithRangesAndLinks()
        {
            // Passing null removes any stored EnableLocation, so the app starts with no saved
            // choice.
            Start(null);

            Assert.IsType<MainPage>(Phone.Page);
            Assert.IsType<TextBlock>(Phone.Find("TRAVELMATE"));
            // The order matters: "pick lpRang n" in the other tests picks by this position, so
            // index 0 is 1000 feet and index 4 is 30 miles.
            Assert.Equal(new object[] { "Within 1000 feet / 305 meters", "Within 1 mile / 1.6 kilometers", "Within 2 miles / 3.2 kilometers", "Within 5 miles / 8 kilometers", "Within 30 miles / 48 kilometers" }, Get<ListPicker>("lpRang").Items);
            Assert.All(new[] { "Attractions", "Kids", "Shopping", "Cafe", "Toilets", "Restaurants", "Hotels", "Car Rental", "Taxi", "Banks", "Parks", "Gas Stations", "Travel Agency", "Weather" },
                link => Assert.IsType<HyperlinkButton>(Phone.Find(link)));
            Assert.All(new[] { "Change", "Go" }, button => Assert.IsType<Button>(Phone.Find(button)));
            Assert.Equal("Tap 'Change' button on right top cornor to enter an address.", Get<TextBlock>("tbWait").Text);
        }

        [Fact]
        public void LocationOnWithGpsOffAsksToEnableLocationServicesUntilTheyAre()
        {
            // No location is given, so PHONE_LOCATION is cleared and the phone has no position
            // even though location is enabled.
            Start(true);
            Phone.Run();

            Assert.Contains("[message] Location services must be enabled on your phone.", Output.ToString());
            Assert.Equal("Finding your location...", Get<TextBlock>("tbWait").Text);

            // The position is set before the retry tap, so the next location request finds one.
            System.Environment.SetEnvironmentVariable("PHONE_LOCATION", "47.6097,-122.3331");
            Do("tap btnLocation");
            // The wait holds until the reverse lookup has filled tbMyLocation with the address for
            // the position.
            Do("back", () => Phone.Page is MainPage && Get<TextBlock>("tbMyLocation").Text == "1000 4th Ave, Seattle, WA 98104, USA");
        }

        [Fact]
        public void PrivacySwitchStoresTheSettingAtOnceAndNextOpensMainPage()
        {
            Start(null);
            Do("tap btnLocation");
            Do("tap btnSettings");
            Assert.Equal("ON", Get<ToggleSwitch>("toggleSwitchLocation").Content);
            // By the time the settings page shows, EnableLocation is stored as true even though
            // Start(null) removed it.
            Assert.True((bool)IsolatedStorageSettings.ApplicationSettings["EnableLocation"]);

            Do("toggle toggleSwitchLocation");
            // Each toggle writes storage at once, with no separate save step.
            Assert.False((bool)IsolatedStorageSettings.ApplicationSettings["EnableLocation"]);
            Assert.Equal("OFF", Get<ToggleSwitch>("toggleSwitchLocation").Content);

            Do("toggle toggleSwitchLocation");
            Assert.True((bool)IsolatedStorageSettings.ApplicationSettings["EnableLocation"]);
            Assert.Equal("ON", Get<ToggleSwitch>("toggleSwitchLocation").Content);

            Do("tap btnNext");
            Assert.IsType<MainPage>(Phone.Page);
        }

        [Fact]
        public void GeoCodeCalcGivesOneDegreeOfTheEquatorInBothUnits()
        {
            // One degree of longitude on the equator, compared to two decimals; these values match
            // an arc on a sphere of about 6371 km radius, since 2π·6371/360 ≈ 111.19.
            Assert.Equal(69.09, GeoCodeCalc.CalcDistance(0, 0, 0, 1, GeoCodeCalcMeasurement.Miles), 2);
            Assert.Equal(111.19, GeoCodeCalc.CalcDistance(0, 0, 0, 1, GeoCodeCalcMeasurement.Kilometers), 2);
        }
    }
}
