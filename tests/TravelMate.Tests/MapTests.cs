/*
 * Drives the app through a category search, taps the first listed place and checks the map page
 * that opens: its query string, the map's center and zoom, and the texts on its pushpin. OpenFirst
 * builds on PhoneTest.Search and waits until the page is SearchMap and the map holds a pushpin,
 * then reads the pin's StackPanel children. The call and directions tests then tap those texts and
 * look for the lines the phone wrote to the captured Output.
 */
using System.Linq;
using System.Windows.Controls;
using Microsoft.Phone.Controls.Maps;
using Xunit;

namespace TravelMate.Tests
{
    public class MapTests : PhoneTest
    {
        /// <summary>
        /// Taps the first result of the search and waits for its pushpin; gives what it shows.
        /// </summary>
        string[] OpenFirst(int range, string link)
        {
            Search(range, link);
            // The wait needs both the page type and a pushpin, because the pin can appear after
            // the navigation; the Single call below then fails if more than one pin is present.
            Do("select PlaceListbox 0", () => Phone.Page is SearchMap && Get<Map>("googlemap").Children.OfType<Pushpin>().Any());
            StackPanel content = (StackPanel)Get<Map>("googlemap").Children.OfType<Pushpin>().Single().Content;
            // Each child must be a TextBlock or a HyperlinkButton, or the cast throws;
            // single-space spacers are dropped, so a panel of name, " ", phone yields two strings.
            return content.Children.Select(c => c is TextBlock ? ((TextBlock)c).Text : ((HyperlinkButton)c).Content).Where(text => (string)text != " ").Cast<string>().ToArray();
        }

        [Fact]
        public void TappedResultIsPinnedOnTheMapWithItsDetails()
        {
            // With a comma-decimal culture, the geo string and map center must still carry
            // dot-separated coordinates.
            CommaDecimalPhone();
            string[] shown = OpenFirst(1, "tap hlbCafe");

            Assert.Equal("47.6107,-122.3318", Phone.Page.NavigationContext.QueryString["geo"]);
            Assert.Equal("Pine Street Coffee House", Phone.Page.NavigationContext.QueryString["name"]);
            Assert.Equal("TM01", Phone.Page.NavigationContext.QueryString["reference"]);
            Map map = Get<Map>("googlemap");
            Assert.Equal(47.6107, map.Center.Latitude);
            Assert.Equal(-122.3318, map.Center.Longitude);
            Assert.Equal(17, map.ZoomLevel);
            Assert.Equal(new[] { "Pine Street Coffee House", "Phone: (206) 555-0101", "Rating: 4.5", "Get directions" }, shown);
        }

        [Fact]
        public void PlaceWithNoPhoneAndNoRatingShowsNameAndDirectionsOnly()
        {
            // With no phone and no rating, those lines are left out rather than shown empty.
            Assert.Equal(new[] { "Harborview Lookout", "Get directions" }, OpenFirst(0, "tap hlbAttractions"));
        }

        [Fact]
        public void TappingThePhoneLineCallsTheBareNumber()
        {
            OpenFirst(1, "tap hlbCafe");
            Do("tap Phone: (206) 555-0101");

            // The call must carry only the number, without the "Phone: " label shown on the pin.
            Assert.Contains("[call] (206) 555-0101" + System.Environment.NewLine, Output.ToString());
        }

        [Fact]
        public void GetDirectionsGoesFromMyLocationToThePlace()
        {
            CommaDecimalPhone();
            OpenFirst(1, "tap hlbCafe");
            Do("tap Get directions");

            // This also runs under a comma culture, so the coordinates in the directions line must
            // still be written with dots.
            Assert.Contains("[directions] from 1000 4th Ave, Seattle, WA 98104, USA (47.6097, -122.3331) to Pine Street Coffee House (47.6107, -122.3318)", Output.ToString());
        }
    }
}
