using System.Windows;
using System.Windows.Controls;
using Xunit;

namespace TravelMate.Tests
{
    public class LocationTests : PhoneTest
    {
        const string Seattle = "47.6097,-122.3331";
        const string Library = "1000 4th Ave, Seattle, WA 98104, USA";

        bool Located()
        {
            return Phone.Page is MainPage && Get<Canvas>("canvasWait").Visibility == Visibility.Collapsed;
        }

        [Fact]
        public void GpsPositionShowsTheNearestAddress()
        {
            Start(true, Seattle);
            Assert.True(Phone.Run(Located));

            // The shown address comes from the lookup, while the coordinates checked next must
            // equal the GPS fix exactly.
            Assert.Equal(Library, Get<TextBlock>("tbMyLocation").Text);
            Assert.Equal(47.6097, Phone.App.MyLat);
            Assert.Equal(-122.3331, Phone.App.MyLng);
            Assert.Equal(Library, Phone.App.MyLocation);
        }

        [Fact]
        public void SetByAddressTakesTheFirstMatchKeepsItOnNoMatchAndRefusesBlank()
        {
            CommaDecimalPhone();
            Start(false);
            Do("tap btnLocation");
            Do("tap btnSet");
            // A blank address gives only a message, and the app stays on UpdateLocation.
            Assert.Contains("[message] No address entered.", Output.ToString());
            Assert.IsType<UpdateLocation>(Phone.Page);

            Do("type tbLocation 4th Ave, Seattle");
            Do("tap btnSet", Located);
            // "set" is "1" after a location is set by address; after a reset it is "0".
            Assert.Equal("1", Phone.Page.NavigationContext.QueryString["set"]);
            Assert.Equal(Library, Get<TextBlock>("tbMyLocation").Text);
            Assert.Equal(Library, Phone.App.MyLocation);
            // These coordinates come from the address match, not the GPS.
            Assert.Equal(47.6067, Phone.App.MyLat);
            Assert.Equal(-122.3325, Phone.App.MyLng);

            Do("tap btnLocation");
            Do("type tbLocation 1 Nowhere Lane");
            // An address with no match leaves the earlier address and coordinates in place.
            Do("tap btnSet", Located);
            Assert.Equal(Library, Get<TextBlock>("tbMyLocation").Text);
            Assert.Equal(47.6067, Phone.App.MyLat);
        }

        [Fact]
        public void FailedLookupsSaySo()
        {
            // With every lookup failing, the GPS path leaves the wait canvas up with its message,
            // and the address path shows a message without leaving the page.
            ServiceAnswers(503, "");
            Start(true, Seattle);
            Assert.True(Phone.Run(() => Get<TextBlock>("tbWait").Text == "Your address could not be found. Tap 'Change' to enter an address."));
            Assert.Equal(Visibility.Visible, Get<Canvas>("canvasWait").Visibility);

            Do("tap btnLocation");
            Do("type tbLocation 4th Ave, Seattle");
            Do("tap btnSet", () => Output.ToString().Contains("[message] The address could not be looked up, try again later."));
            Assert.IsType<UpdateLocation>(Phone.Page);
        }

        [Fact]
        public void ResetIsOnlyEnabledWithLocationOnAndBringsTheGpsAddressBack()
        {
            Start(false, Seattle);
            Do("tap btnLocation");
            // Reset stays disabled when the app starts with the first argument false, even though
            // a position is given.
            Assert.False(Get<Button>("btnReset").IsEnabled);

            Start(true, Seattle);
            Assert.True(Phone.Run(Located));
            Do("tap btnLocation");
            Do("type tbLocation 100 Queen St W, Toronto");
            Do("tap btnSet", Located);
            Do("tap btnLocation");
            Assert.True(Get<Button>("btnReset").IsEnabled);

            // Located already holds for the Toronto address, so the wait also needs MyLocation to
            // be back at Library.
            Do("tap btnReset", () => Located() && Phone.App.MyLocation == Library);
            Assert.Equal("0", Phone.Page.NavigationContext.QueryString["set"]);
            Assert.Equal(Library, Get<TextBlock>("tbMyLocation").Text);
        }
    }
}
