/*
 * Shows one place on a map with a pushpin. OnNavigatedTo copies the user's position from the App
 * object and reads name, geo and reference from the query string. A reference starts an
 * asynchronous request to the Google Places details service, and the XML reply is parsed on the UI
 * thread into PlaceDetail objects. The first result becomes a stack of text blocks plus a
 * directions link inside a pushpin at the geo coordinates. Tapping the phone line starts a call,
 * and tapping the link opens Bing Maps directions from the stored position to the place.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using System.Device.Location;
using Microsoft.Phone.Shell;
using TravelMate.Resources;
using Microsoft.Phone.Controls.Maps;
using Microsoft.Phone.Controls.Maps.Platform;
using Microsoft.Phone.Controls.Maps.Core;
using System.IO;
using Microsoft.Phone.Tasks;

namespace TravelMate
{
    public partial class SearchMap : PhoneApplicationPage
    {
        /// <summary>
        /// When the query string has no name, this stays empty and so does the directions end
        /// label.
        /// </summary>
        string name = "";
        string geo;
        string reference = "";
        /// <summary>
        /// lat and lng keep the geo text as strings; they are parsed with the invariant culture
        /// only when a pin or route needs them.
        /// </summary>
        string lat;
        string lng;
        /// <summary>
        /// Stays null until a details reply with at least one result is parsed, and that null check
        /// gates the request in OnNavigatedTo.
        /// </summary>
        StackPanel pushpinContent;
        double myLat, myLng;
        string myLocation;

        public SearchMap()
        {
            InitializeComponent();
        }
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {

            base.OnNavigatedTo(e);

            // Position and label are copied on each navigation, so directions use the latest
            // values the App object holds.
            myLat = (App.Current as App).MyLat;
            myLng = (App.Current as App).MyLng;
            myLocation = (App.Current as App).MyLocation;  

            IDictionary<string, string> queryStrings = NavigationContext.QueryString;

            if (queryStrings.ContainsKey("name"))
            {
                name = queryStrings["name"];
            }
            if (queryStrings.ContainsKey("geo"))
            {
                geo = queryStrings["geo"];
                // geo must be "lat,lng": "47.6,-122.3" gives lat "47.6" and lng "-122.3", while
                // text without a comma makes the [1] index throw.
                lat = geo.Split(',')[0];
                lng = geo.Split(',')[1];
            }
            // Only a "reference" parameter triggers the details request; without it the map shows
            // no pushpin, even when name and geo are given. Once the pushpin is built, coming back
            // to the page (after a call or directions) sends no second request.
            if (queryStrings.ContainsKey("reference") && pushpinContent == null)
            {
                reference = queryStrings["reference"];
                string apikey = "YOUR_GOOGLE_PLACES_API_KEY";
                // The details XML endpoint is queried by place reference; ReadWebRequestCallback
                // handles the reply.
                string details = "https://maps.googleapis.com/maps/api/place/details/xml?reference=" + reference + "&sensor=false&key=" + apikey;

                SendQuery(details);
            }

        }

        /// <summary>
        /// Returns at once; the request object is passed as AsyncState so the callback can finish
        /// it with EndGetResponse.
        /// </summary>
        private void SendQuery(string myurl)
        {
            Uri uri = new Uri(myurl);
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(uri);

            // Start the asynchronous process to obtain a response.
            req.BeginGetResponse(ReadWebRequestCallback, req);
        }

        /// <summary>
        /// Runs on a background thread, so parsing and UI work are sent to the Dispatcher; on any
        /// network or read failure the page shows no pushpin and says so.
        /// </summary>
        private void ReadWebRequestCallback(IAsyncResult callbackResult)
        {
            try
            {
                HttpWebRequest myRequest = (HttpWebRequest)callbackResult.AsyncState;
                // EndGetResponse throws on network failures and on error HTTP status codes, and
                // both reach the catch below.
                HttpWebResponse myResponse = (HttpWebResponse)myRequest.EndGetResponse(callbackResult);
                using (StreamReader httpwebStreamReader = new StreamReader(myResponse.GetResponseStream()))
                {
                    string results = httpwebStreamReader.ReadToEnd();
                    // The whole body is read here before the UI thread parses it, so the stream
                    // can be disposed straight away.
                    Dispatcher.BeginInvoke(delegate
                    {
                        ParseResults(results);
                    });
                }
                myResponse.Close();
            }
            catch (Exception)
            {
                Dispatcher.BeginInvoke(delegate
                {
                    MessageBox.Show("The place's details could not be loaded, try again later.");
                });
            }
        }

        private void ParseResults(string results)
        {
            // An empty body leaves the map unchanged and shows no message.
            if (string.IsNullOrEmpty(results))
            {
                return;
            }

            List<PlaceDetail> places = new List<PlaceDetail>();
            XDocument xmlResult = XDocument.Parse(results);
            // Each result element becomes a PlaceDetail; only places[0] is shown.
            var details = from _result in xmlResult.Descendants("result")
                          select new PlaceDetail
                          {
                              // A result without a name element makes .Value throw, while missing
                              // address, phone or rating become empty strings.
                              Name = _result.Element("name").Value,
                              Formatted_address = _result.Element("formatted_address") == null ? "" : _result.Element("formatted_address").Value,
                              Formatted_phone_number = _result.Element("formatted_phone_number") == null ? "" : _result.Element("formatted_phone_number").Value,
                              Rating = _result.Element("rating") == null ? "" : _result.Element("rating").Value
                          };
            foreach (var p in details)
            {
                places.Add(new PlaceDetail(p.Name, p.Formatted_phone_number, p.Formatted_address, p.Rating));
            }

            // With zero results pushpinContent stays null, so coming back to the page sends the
            // request again.
            if (places.Count > 0)
            {
                TextBlock tb1 = new TextBlock();
                TextBlock tb2 = new TextBlock();
                TextBlock tb3 = new TextBlock();
                TextBlock tbblank = new TextBlock();
                // The blank line pads the panel between the text lines and the directions link
                // that PushpinMap adds.
                tbblank.Text = " ";
                tbblank.Height = 30;
                tb1.Text = places[0].Name;
                tb1.TextAlignment = System.Windows.TextAlignment.Left;

                // The Trim check skips numbers that are only whitespace; only a shown phone line
                // gets the tap handler.
                if (places[0].Formatted_phone_number.Trim() != "")
                {
                    tb2.Text = "Phone: " + places[0].Formatted_phone_number;
                    tb2.TextAlignment = System.Windows.TextAlignment.Left;
                    tb2.Tap += new EventHandler<System.Windows.Input.GestureEventArgs>(tb2_Tap);
                }
                if (places[0].Rating.Trim() != "")
                {
                    tb3.Text = "Rating: " + places[0].Rating;
                    tb3.TextAlignment = System.Windows.TextAlignment.Left;
                }
                pushpinContent = new StackPanel();
                // Unfilled TextBlocks keep empty Text, so only present fields are added, in the
                // order name, phone, rating.
                if (tb1.Text != "")
                {
                    pushpinContent.Children.Add(tb1);
                }
                if (tb2.Text != "")
                {
                    pushpinContent.Children.Add(tb2);

                }
                if (tb3.Text != "")
                {
                    pushpinContent.Children.Add(tb3);
                }
                pushpinContent.Children.Add(tbblank);
                PushpinMap(lat, lng, pushpinContent);

            }
        }

        void tb2_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            PhoneCallTask phoneCallTask = new PhoneCallTask();

            // Strips the "Phone: " prefix written in ParseResults: "Phone: 01 23" dials "01 23".
            phoneCallTask.PhoneNumber = ((TextBlock)sender).Text.Substring("Phone: ".Length);

            phoneCallTask.Show();

        }

        private void PushpinMap(string lat, string lng, StackPanel content)
        {
            Pushpin p = new Pushpin();
            GeoCoordinate location = new GeoCoordinate(Convert.ToDouble(lat, CultureInfo.InvariantCulture), Convert.ToDouble(lng, CultureInfo.InvariantCulture));
            p.Location = location;

            HyperlinkButton b = new HyperlinkButton();

            b.Content = "Get directions";
            b.Tap += new EventHandler<System.Windows.Input.GestureEventArgs>(b_Tap);
            content.Children.Add(b);

            p.Content = content;
            // Zoom level 17 centres the map closely on the place.
            googlemap.SetView(location, 17);
            googlemap.Children.Add(p);

        }

        void b_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            BingMapsDirectionsTask t = new BingMapsDirectionsTask();
            // The route starts at the position copied in OnNavigatedTo, labelled with myLocation.
            GeoCoordinate coord = new GeoCoordinate(myLat, myLng);
            LabeledMapLocation a = new LabeledMapLocation(myLocation, coord); t.Start = a;
            // The end point parses lat and lng again instead of reusing the pin's coordinate, and
            // takes name as its label.
            GeoCoordinate coordend = new GeoCoordinate(Convert.ToDouble(lat, CultureInfo.InvariantCulture), Convert.ToDouble(lng, CultureInfo.InvariantCulture));
            LabeledMapLocation b = new LabeledMapLocation(name, coordend); t.End = b; t.Show();

        }
    }
}
