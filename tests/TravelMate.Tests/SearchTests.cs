/*
 * Runs searches through PhoneTest.Search from a fixed GPS position in Seattle and checks which
 * places each category link, typed term and range index lists. It also checks what the wait
 * overlay shows when nothing is found or the service fails. The range is the index picked in
 * lpRang, so 1 means the second entry in that list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Xunit;

namespace TravelMate.Tests
{
    public class SearchTests : PhoneTest
    {
        [Fact]
        public void CategoryLinkListsThePlacesWithinTheRangeNearestFirst()
        {
            CommaDecimalPhone();
            List<Place> places = Search(1, "tap hlbCafe");

            Assert.Equal(new[] { "Pine Street Coffee House", "Westlake Espresso Bar" }, places.Select(p => p.Name));
            Assert.Equal("1520 4th Ave, Seattle", places[0].Vicinity);
            // Distances are compared to three decimal places.
            Assert.Equal(0.148, places[0].Distance_km, 3);
            Assert.Equal(0.903, places[1].Distance_km, 3);
            // Every place's mile distance must equal its kilometre distance divided by 1.609344,
            // e.g. 0.903 km gives about 0.561 mi.
            Assert.All(places, p => Assert.Equal(p.Distance_km / 1.609344, p.Distance_mile, 3));
            Assert.Equal(Visibility.Collapsed, Get<Canvas>("canvasWait").Visibility);
        }

        [Fact]
        public void NothingNearKeepsTheOverlayWithTheRetryHint()
        {
            // Search gives an empty list when the ItemsSource is not a List<Place>, so this passes
            // for an empty list and for no list alike.
            Assert.Empty(Search(0, "tap hlbHotels"));

            Assert.Equal(Visibility.Visible, Get<Canvas>("canvasWait").Visibility);
            Assert.Equal("No record found, increase search radius and try again.", Get<TextBlock>("tbWait").Text);
        }

        [Fact]
        public void FailedSearchSaysSo()
        {
            Start(true, "47.6097,-122.3331");
            Assert.True(Phone.Run(() => (Phone.App.MyLocation ?? "") != ""));
            // The failing service is set up only after the location is known, so the start-up
            // lookup has already finished against the normal server.
            ServiceAnswers(503, "");
            // Search is not used here because its wait ends only when the overlay collapses or
            // says "No record", and this failure message does neither.
            Do("tap hlbCafe", () => Phone.Page is SearchResult && Get<TextBlock>("tbWait").Text == "The search could not be done, try again later.");

            Assert.Equal(Visibility.Visible, Get<Canvas>("canvasWait").Visibility);
        }

        [Fact]
        public void ToiletsRetitleThePageAndHotelsListLodgingOnly()
        {
            List<Place> toilets = Search(0, "tap hlbToilets");
            Assert.Equal("Possible places you MAY find a toilet", Get<TextBlock>("ApplicationTitle").Text);
            Assert.Equal(new[] { "Pine Street Coffee House", "Fourth Avenue Diner" }, toilets.Select(p => p.Name));

            Assert.Equal(new[] { "Emerald Suites Hotel", "Cascade Lodge" }, Search(4, "tap hlbHotels").Select(p => p.Name));
            // Search starts a fresh phone each time, so this shows that the hotels page keeps the
            // default title on its own.
            Assert.Equal("TRAVELMATE", Get<TextBlock>("ApplicationTitle").Text);
        }

        [Fact]
        public void TypedTermFindsThePlacesWhoseNameHoldsIt()
        {
            // The actions run in order, each with its own wait: the term is typed first, then the
            // button is tapped.
            List<Place> places = Search(4, "type tbOther Blue Heron", "tap btnOther");

            Assert.Equal(new[] { "Blue Heron Books", "Blue Heron Cafe" }, places.Select(p => p.Name));
        }
    }
}
