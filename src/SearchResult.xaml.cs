/*
 * Runs a nearby-places search and lists the hits nearest first. OnNavigatedTo turns the query
 * arguments into a Places request URL around the coordinates held on App, and SendQuery starts it
 * asynchronously. ReadWebRequestCallback reads the body off the UI thread and hands it to
 * ParseResults through the Dispatcher. ParseResults turns each result element into a Place with
 * mile and kilometre distances, sorts them and, when any exist, binds them to PlaceListbox.
 * ItemPanel_Tap then indexes that same sorted Places list to open SearchMap, so that list is the
 * state shared between parsing and tapping.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Xml.Linq;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.IO.IsolatedStorage;

namespace TravelMate
{
    public partial class SearchResult : PhoneApplicationPage
    {
        /// <summary>
        /// Holds the last URL built in OnNavigatedTo; it stays empty when no range argument
        /// arrives.
        /// </summary>
        string URL = "";
        /// <summary>
        /// Copied from App on each navigation, so the request and the distance calculation use the
        /// same position.
        /// </summary>
        double myLat, myLng;
        /// <summary>
        /// Null until the first parse and replaced whole on each parse; its order after sorting is
        /// the order shown in PlaceListbox.
        /// </summary>
        List<Place> Places;

        public SearchResult()
        {
            InitializeComponent();
        }

      
        private void myname_Tap(object sender, GestureEventArgs e)
        {
         
        }


        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // Read on every arrival, so a position changed on App between visits is used by the
            // next search.
            myLat = (Application.Current as App).MyLat; ;
            myLng = (Application.Current as App).MyLng;

            string chose = "";
            string range = "";

            IDictionary<string, string> args = NavigationContext.QueryString;

            // Maps the short query value to the text the request uses. For example "hotel" becomes
            // "lodging" and takes the types=lodging branch below. "bank" and any unlisted value
            // keep their text and reach the keyword branch.
            if (args.ContainsKey("search"))
            {
                chose = args["search"];
                switch(chose)
                {
                    case "attraction": chose = "Attractions"; break;
                    case "kid": chose = "kid's fun"; break;
                    case "parks": chose = "parks"; break;
                    case "cafe": chose = "cafe"; break;
                    // Only this case changes the page title; its request below asks for a list of
                    // general place types rather than a single one.
                    case "toilet": chose = "toilet"; ApplicationTitle.Text = "Possible places you MAY find a toilet"; break;
                    case "hotel": chose = "lodging"; break;
                    case "carrental": chose = "car rental"; break;
                     case "bank":chose = "bank"; break;
                     case "gasstation": chose = "gasstation"; break;
                    case "travelagency":chose = "travel agency"; break;
                }
            }

            // Without a range argument no request is sent and the page stays in its waiting state;
            // range=1000 becomes radius=1000 as given.
            if (args.ContainsKey("range"))
            {
                range = args["range"];
                if (chose == "toilet")
                {
                    // Invariant formatting writes 52.5 with a dot; a comma-decimal culture would
                    // write 52,5 and split the comma-separated location pair wrongly.
                    URL = "https://maps.googleapis.com/maps/api/place/search/xml?location=" + myLat.ToString(CultureInfo.InvariantCulture)+"," + myLng.ToString(CultureInfo.InvariantCulture) + "&radius=" + range + "&types=lodging|city_hall|department_store|library|local_government_office|movie_theater|museum|shopping_mall|subway_station|train_station|bank|bar|cafe|food|gas_station|grocery_or_supermarket|restaurant|amusement_park|aquarium|furniture_store|gym|book_store|car_dealer&sensor=false&key=YOUR_API_KEY";
                }
                else if (chose == "cafe")
                {
                    URL = "https://maps.googleapis.com/maps/api/place/search/xml?location=" + myLat.ToString(CultureInfo.InvariantCulture)+"," + myLng.ToString(CultureInfo.InvariantCulture) + "&radius=" + range + "&types=cafe&sensor=false&key=YOUR_API_KEY";
                }
                else if (chose == "gasstation")
                {
                    URL = "https://maps.googleapis.com/maps/api/place/search/xml?location=" + myLat.ToString(CultureInfo.InvariantCulture)+"," + myLng.ToString(CultureInfo.InvariantCulture) + "&radius=" + range + "&types=gas_station&sensor=false&key=YOUR_API_KEY";
                }
                else if (chose == "lodging")
                {
                    URL = "https://maps.googleapis.com/maps/api/place/search/xml?location=" + myLat.ToString(CultureInfo.InvariantCulture) + "," + myLng.ToString(CultureInfo.InvariantCulture) + "&radius=" + range + "&types=lodging&sensor=false&key=YOUR_API_KEY";
                }
                else
                {
                    // Fallback for every key without a dedicated type, such as "Attractions" or
                    // "car rental". The keyword text is escaped, so a typed '&' or '#' stays in it.
                    URL = "https://maps.googleapis.com/maps/api/place/search/xml?location=" + myLat.ToString(CultureInfo.InvariantCulture) + "," + myLng.ToString(CultureInfo.InvariantCulture) + "&radius=" + range + "&keyword=" + Uri.EscapeDataString(chose) + "&sensor=false&key=YOUR_API_KEY";
                }
               
               
                SendQuery(URL);
            }
        }

        private void SendQuery(string myurl)
        {
           Uri uri = new Uri(myurl);
           HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
           // The request itself is passed as the state so the callback can call EndGetResponse on
           // it.
           request.BeginGetResponse(ReadWebRequestCallback, request);
           
        }


        /// <summary>
        /// Runs on a non-UI thread once the response is ready. The body is read into a string
        /// before the reader is disposed, and only that string reaches the Dispatcher, so
        /// ParseResults never touches the stream. An exception from finishing or reading the
        /// request, such as a network failure or an error status, leaves the wait canvas up with
        /// new text.
        /// </summary>
        void ReadWebRequestCallback(IAsyncResult callbackResult)
        {
            try
            {
                HttpWebRequest myRequest = (HttpWebRequest)callbackResult.AsyncState;
                HttpWebResponse myResponse = (HttpWebResponse)myRequest.EndGetResponse(callbackResult);
                using (StreamReader httpwebStreamReader = new StreamReader(myResponse.GetResponseStream()))
                {
                    string results = httpwebStreamReader.ReadToEnd();

                    Dispatcher.BeginInvoke(() =>
                    {
                        ParseResults(results);
                    });
                }
                myResponse.Close();
            }


            catch (Exception ee)
            {
                Dispatcher.BeginInvoke(() =>
                {
                    tbWait.Text = "The search could not be done, try again later.";
                });
            }
        }


        /// <summary>
        /// Runs on the UI thread. An empty body returns at once and leaves the wait message
        /// showing. The query is lazy, so the XML is read only when the foreach runs. Each Place it
        /// yields has no distances, so it is copied into a new Place that carries them.
        /// </summary>
        void ParseResults(string results)
        {
            if (string.IsNullOrEmpty(results)) return;
            Places = new List<Place>();
            double mile, km;
            XDocument xdoc = XDocument.Parse(results);
            var responseItems = from _result in xdoc.Descendants("result")
                                select new Place
                                {
                                    Vicinity = _result.Element("vicinity").Value,
                                    Name = _result.Element("name").Value,
                                    Lat = _result.Element("geometry").Element("location").Element("lat").Value,
                                    Lng = _result.Element("geometry").Element("location").Element("lng").Value,
                                    Reference = _result.Element("reference").Value
                                    
                                };
           
                foreach (Place place in responseItems)
                {
                     // The distance in miles feeds Distance_mile, which drives the sort.
                     mile = GeoCodeCalc.CalcDistance(myLat, myLng, Convert.ToDouble(place.Lat, CultureInfo.InvariantCulture), Convert.ToDouble(place.Lng, CultureInfo.InvariantCulture), GeoCodeCalcMeasurement.Miles);
                     // Kilometres use the same coordinates and are stored on the Place, but they
                     // play no part in the ordering.
                     km = GeoCodeCalc.CalcDistance(myLat, myLng, Convert.ToDouble(place.Lat, CultureInfo.InvariantCulture), Convert.ToDouble(place.Lng, CultureInfo.InvariantCulture), GeoCodeCalcMeasurement.Kilometers);
                     Places.Add(new Place(place.Name, place.Vicinity, place.Lat, place.Lng, mile, km, place.Reference));
              
            }
            try
            {
                // Ascending order: places 2.1, 0.4 and 0.9 miles away end up as 0.4, 0.9, 2.1.
                Places.Sort((Place p1, Place p2) => p1.Distance_mile.CompareTo(p2.Distance_mile));
            }
            catch { }
            // An empty list keeps canvasWait visible and only swaps its text, so the advice
            // appears where the wait message was.
            if (Places.Count > 0)
            {
                PlaceListbox.ItemsSource = Places;
                 canvasWait.Visibility = Visibility.Collapsed;
            }
            else
            {
                tbWait.Text = "No record found, increase search radius and try again.";
            }
            
        }

        /// <summary>
        /// Walks the visual tree depth first. A Canvas child is made visible and the rest of its
        /// siblings at that level are skipped. Other children are searched recursively, and the
        /// loop then goes on with their siblings, so more than one Canvas can be shown. Elements
        /// inside a Canvas that is found are not visited.
        /// </summary>
        void SetVisualTree(DependencyObject targetElement)
        {

            int childCount = VisualTreeHelper.GetChildrenCount(targetElement);

            if (childCount == 0)
                return;


            for (int i = 0; i < childCount; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(targetElement, i);
                if (child is Canvas)
                {
                    Canvas canvas = child as Canvas;
                    if (canvas == null)
                        return;

                    canvas.Visibility = System.Windows.Visibility.Visible;
                    break;
                }
                else
                {
                    SetVisualTree(child);
                }

            }

        }

        /// <summary>
        /// SelectedIndex points into PlaceListbox, whose ItemsSource is the sorted Places list, so
        /// the same index picks the tapped Place. geo joins the latitude and longitude strings as
        /// the XML gave them, for example "51.5,-0.12".
        /// </summary>
        private void ItemPanel_Tap(object sender, GestureEventArgs e)
        {
            string geo = Places[this.PlaceListbox.SelectedIndex].Lat + "," +Places[this.PlaceListbox.SelectedIndex].Lng;
            string name = Places[this.PlaceListbox.SelectedIndex].Name;
            string reference = Places[this.PlaceListbox.SelectedIndex].Reference;

            // Name and reference are escaped, so a name with "&" or "#" reaches SearchMap whole.
            this.NavigationService.Navigate(new Uri("/SearchMap.xaml?geo=" + geo +"&name="+ Uri.EscapeDataString(name)+"&reference="+Uri.EscapeDataString(reference), UriKind.Relative));


        }
    }

    /// <summary>
    /// Holds one search hit. Lat and Lng stay as the strings read from the XML and are parsed with
    /// the invariant culture where a number is needed. The parameterless constructor lets the
    /// queries fill properties by initializer, and the full constructor adds the computed
    /// distances.
    /// </summary>
    public class Place
    {
        public string Name { get; set; }
        public double Distance_mile { get; set; }
        public double Distance_km { get; set; }

        public string Vicinity { get; set; }
        public string Lat { get; set; }
        public string Lng { get; set; }

        public string Reference{ get; set; }

        public Place() { }

        public Place(string name, string vicinity, string lat, string lng, double distance_mile, double distance_km,string reference)
        {
            Name = name;
            Vicinity = vicinity;
            Lat = lat;
            Lng = lng;
            Distance_mile = distance_mile;
            Distance_km = distance_km;
            Reference = reference;

        }
    }
}
