/*
 * Sets up the start page: on each arrival it either shows an address already held in the App
 * object or tries to find the device's position and turn it into a street address. The GPS watcher
 * raises a status change; on Ready the coordinates go to the App object and into an asynchronous
 * reverse-geocoding request. The XML reply is handed back to the UI thread, and its first
 * formatted address fills the location text and hides the waiting panel. The tap handlers open the
 * search page with a category and a radius in meters taken from the range picker's text, or open
 * the location and weather pages.
 */
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Phone.Controls;
using System.Xml.Linq;
using Microsoft.Phone.Controls.Maps;
using GestureEventArgs = System.Windows.Input.GestureEventArgs;

namespace TravelMate
{
    public partial class MainPage : PhoneApplicationPage
    {

        /// <summary>
        /// Created on first use by GetCurrentLocation and set back to null when the service is
        /// found disabled, so a later visit builds a fresh one.
        /// </summary>
        GeoCoordinateWatcher watcher;
        /// <summary>
        /// Position from the most recent Ready status; also copied into the App object's MyLat and
        /// MyLng.
        /// </summary>
        GeoCoordinate MyLocation;

        // Constructor
        public MainPage()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            
                base.OnNavigatedTo(e);

                // Runs on every navigation to this page, so coming back from another page repeats
                // the location lookup unless the query string carries set=1.
                GotoLocationService();


                
        }

        #region Location Service
        /// <summary>
        /// A missing EnableLocation setting is treated the same as false: no GPS is started and the
        /// user is pointed to the Change button.
        /// </summary>
        private void LocationConfigure()
        {
            if (IsolatedStorageSettings.ApplicationSettings.Contains("EnableLocation"))
            {
                if ((bool)(IsolatedStorageSettings.ApplicationSettings["EnableLocation"]))
                {
                    GetCurrentLocation();                   
                }
                else
                {
                    tbWait.Text = "Tap 'Change' button on right top cornor to enter an address.";
                }
            }
            else
            {
                tbWait.Text = "Tap 'Change' button on right top cornor to enter an address.";
            }
        }

        /// <summary>
        /// With set=1 the address already stored in App.MyLocation is shown and the waiting panel
        /// hidden, skipping GPS and the web request; any other value, or no set key, goes through
        /// LocationConfigure.
        /// </summary>
        private void GotoLocationService()
        {
            IDictionary<string, string> queryString = NavigationContext.QueryString;
            if (queryString.ContainsKey("set"))
            {
                string strResult = queryString["set"];
                if (strResult == "1")
                {
                    tbMyLocation.Text = (Application.Current as App).MyLocation;
                    canvasWait.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    LocationConfigure();
                }
            }
            else
            {
                LocationConfigure();
            }
        }

        private void GetCurrentLocation()
        {
            // The Status property returns a GeoPositionStatus value, including the following:
            // GeoPositionStatus.Initializing - The GeoCoordinateWatcher is acquiring data.
            // GeoPositionStatus.Ready - The GeoCoordinateWatcher has data available at the desired accuracy.
            // GeoPositionStatus.NoData - This device does not have the ability to detect location.
            // GeoPositionStatus.Disabled - The user has disabled the location service on their device.
            if (watcher == null)
            {
                // The watcher is created once and reused on later visits while the location
                // service is on. Default accuracy asks for no more than the device gives cheaply.
                watcher = new GeoCoordinateWatcher(GeoPositionAccuracy.Default);
                watcher.StatusChanged += new EventHandler<GeoPositionStatusChangedEventArgs>(watcher_StatusChanged);
            }

            // Check to see if the location service is disabled.
            if (watcher.Status == GeoPositionStatus.Disabled)
            {
                // The handler is removed and the watcher dropped before the message, so the next
                // visit makes a new watcher, with its handler, once the service is on again.
                watcher.StatusChanged -= this.watcher_StatusChanged;
                watcher = null;
                MessageBox.Show("Location services must be enabled on your phone.");
            }
            else
            {
                watcher.Start();
            }
        }

        /// <summary>
        /// Each of the three handled statuses ends with Stop, so one Start gives at most one
        /// reverse-geocoding request; Initializing is ignored and the watcher keeps waiting.
        /// </summary>
        void watcher_StatusChanged(object sender, GeoPositionStatusChangedEventArgs e)
        {
            switch (e.Status)
            {
                case GeoPositionStatus.Disabled:
                    // The location service is disabled or unsupported.
                    // Check to see whether the user has disabled the location service.
                    if (watcher.Permission == GeoPositionPermission.Denied)
                    {
                        tbWait.Text = "Location Service is disabled on this device.";
                    }
                    else
                    {
                        // The location service is not functioning on this device.
                        tbWait.Text = "Location Service is not functioning on this device";
                    }

                    // Stopping here leaves the watcher object in place; only GetCurrentLocation
                    // drops it when it sees Disabled before starting.
                    watcher.Stop();
                    break;

                case GeoPositionStatus.NoData:
                    // The location service is working, but it cannot get location data.
                    tbWait.Text = "Location data is not available.";
                    watcher.Stop();
                    break;

                // The watcher is stopped after the first fix, so later movement does not update
                // the address until the page is visited again.
                case GeoPositionStatus.Ready:
                    // The location service is working and is receiving location data.
                    MyLocation = watcher.Position.Location;

                    // The pushpin only carries the location; its Location is what is passed on to
                    // the request.
                    Pushpin thisPin = new Pushpin();
                    thisPin.Location = MyLocation;

                    (Application.Current as App).MyLat = MyLocation.Latitude;
                    (Application.Current as App).MyLng = MyLocation.Longitude;
                    // Invariant culture keeps a dot as the decimal separator; under a culture such
                    // as German, 52.52 would become "52,52" and break the comma-separated latlng
                    // pair.
                    SendGeoReverseRequest(thisPin.Location.Latitude.ToString(CultureInfo.InvariantCulture), thisPin.Location.Longitude.ToString(CultureInfo.InvariantCulture));

                    watcher.Stop();
                    break;
            }
        }

        /// <summary>
        /// The request is started and the method returns at once; the reply arrives in
        /// ReadWebRequestCallback on a background thread.
        /// </summary>
        private void SendGeoReverseRequest(string lat, string lng)
        {
            string url = string.Format("http://maps.googleapis.com/maps/api/geocode/xml?latlng={0},{1}&sensor=false", lat, lng);

            Uri geoCodeuri = new Uri(url);

            // Setup the web request using the URI generated above
            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(geoCodeuri);

            // Make an asynchronous web request
            webRequest.BeginGetResponse(new AsyncCallback(ReadWebRequestCallback), webRequest);
        }

        /// <summary>
        /// Runs off the UI thread, so every touch of page controls goes through
        /// Dispatcher.BeginInvoke.
        /// </summary>
        private void ReadWebRequestCallback(IAsyncResult callbackResult)
        {
            try
            {
                HttpWebRequest webRequest = (HttpWebRequest)callbackResult.AsyncState;
                // EndGetResponse throws on network failure or an error status, which lands in the
                // catch below and shows the fallback message.
                HttpWebResponse response = (HttpWebResponse)webRequest.EndGetResponse(callbackResult);
                using (StreamReader httpwebStreamReader = new StreamReader(response.GetResponseStream()))
                {
                    string results = httpwebStreamReader.ReadToEnd();

                    // The body has already been read into a string, so the parse queued here runs
                    // later on the UI thread, after the reader and response are closed, and
                    // outside this try block.
                    Dispatcher.BeginInvoke(delegate
                    {
                        ParseGeoReverseResults(results);
                    });
                }
                response.Close();
            }
            catch (Exception)
            {
                Dispatcher.BeginInvoke(delegate
                {
                    tbWait.Text = "Your address could not be found. Tap 'Change' to enter an address.";
                });
            }
        }

        /// <summary>
        /// Only the first result element is used; if the reply has none, location stays empty, so
        /// the text is cleared and the waiting panel is still hidden.
        /// </summary>
        public void ParseGeoReverseResults(string results)
        {
            string location = "";

            XDocument loadedData = XDocument.Parse(results);
            var data =
                from query in loadedData.Descendants("result")
                select new GeoCodeReverseResult
                {
                    Formatted_Address = query.Element("formatted_address").Value
                };

            foreach (GeoCodeReverseResult result in data)
            {
                location = result.Formatted_Address;
                break;
            }

            tbMyLocation.Text = location;
            (Application.Current as App).MyLocation = location;
            canvasWait.Visibility = System.Windows.Visibility.Collapsed;
        }

        #endregion

        private void button1_Tap(object sender, GestureEventArgs e)
        {
            // Opens the search page with no search or range in the query string.
            NavigationService.Navigate(new Uri("/SearchResult.xaml",UriKind.Relative));
        }

        private void hlbAttractions_Tap(object sender, GestureEventArgs e)
        {
            NavigationService.Navigate(new Uri("/SearchResult.xaml?search=attraction&range=" + GetRange(), UriKind.Relative));
        }

        private void hlbKids_Tap(object sender, GestureEventArgs e)
        {
            NavigationService.Navigate(new Uri("/SearchResult.xaml?search=kid&range=" + GetRange(), UriKind.Relative));
        }

        private void hlbShopping_Tap(object sender, GestureEventArgs e)
        {
            NavigationService.Navigate(new Uri("/SearchResult.xaml?search=shopping&range=" + GetRange(), UriKind.Relative));
        }

        private void hlbBanks_Tap(object sender, GestureEventArgs e)
        {
            NavigationService.Navigate(new Uri("/SearchResult.xaml?search=bank&range=" + GetRange(), UriKind.Relative));
        }

        private void hlbToilets_Tap(object sender, GestureEventArgs e)
        {
            NavigationService.Navigate(new Uri("/SearchResult.xaml?search=toilet&range=" + GetRange(), UriKind.Relative));
        }

        private void hlbRestaurants_Tap(object sender, GestureEventArgs e)
        {
            NavigationService.Navigate(new Uri("/SearchResult.xaml?search=restaurant&range=" + GetRange(), UriKind.Relative));
        }

        private void hlbHotels_Tap(object sender, GestureEventArgs e)
        {
            NavigationService.Navigate(new Uri("/SearchResult.xaml?search=hotel&range=" + GetRange(), UriKind.Relative));
        }

        private void hlbCarRental_Tap(object sender, GestureEventArgs e)
        {
            NavigationService.Navigate(new Uri("/SearchResult.xaml?search=carrental&range=" + GetRange(), UriKind.Relative));
        }

        private void hlbTaxi_Tap(object sender, GestureEventArgs e)
        {
            NavigationService.Navigate(new Uri("/SearchResult.xaml?search=taxi&range=" + GetRange(), UriKind.Relative));
        }

        /// <summary>
        /// Maps the picker's displayed text to a radius in meters, e.g. "Within 5 miles / 8
        /// kilometers" gives "8000". Text matching none of the cases returns an empty string, so
        /// the query ends with "range=".
        /// </summary>
        private string GetRange()
        {
            string selected = "";
            switch (lpRang.SelectedItem.ToString())
            {
                case "Within 1000 feet / 305 meters":
                    selected = "305";
                    break;
                case "Within 1 mile / 1.6 kilometers":
                    selected = "1600";
                    break;
                case "Within 2 miles / 3.2 kilometers":
                    selected = "3200";
                    break;
                case "Within 5 miles / 8 kilometers":
                    selected = "8000";
                    break;
                case "Within 30 miles / 48 kilometers":
                    selected = "48000";
                    break;
            }

            return selected;
        }

        /// <summary>
        /// Same picker texts mapped to mile strings instead of meters; the 1000-feet and 1-mile
        /// choices both give "1mi", and unmatched text gives an empty string.
        /// </summary>
        private string GetRangeForEvent()
        {
            string selected = "";
            switch (lpRang.SelectedItem.ToString())
            {
                case "Within 1000 feet / 305 meters":
                    selected = "1mi";
                    break;
                case "Within 1 mile / 1.6 kilometers":
                    selected = "1mi";
                    break;
                case "Within 2 miles / 3.2 kilometers":
                    selected = "2mi";
                    break;
                case "Within 5 miles / 8 kilometers":
                    selected = "5mi";
                    break;
                case "Within 30 miles / 48 kilometers":
                    selected = "30mi";
                    break;
            }

            return selected;
        }

        private void btnOther_Tap(object sender, GestureEventArgs e)
        {
            // The typed text is escaped so spaces or "&" cannot break the query, e.g. "car wash"
            // becomes "car%20wash"; a null text is sent as an empty search.
            NavigationService.Navigate(new Uri("/SearchResult.xaml?search=" + Uri.EscapeDataString(tbOther.Text ?? "") + "&range=" + GetRange(), UriKind.Relative));
        }

        private void btnLocation_Tap(object sender, GestureEventArgs e)
        {
            // Opens the page where an address can be entered by hand.
            NavigationService.Navigate(new Uri("/UpdateLocation.xaml", UriKind.Relative));
        }

        private void hlbCafe_Tap(object sender, GestureEventArgs e)
        {
            NavigationService.Navigate(new Uri("/SearchResult.xaml?search=cafe&range=" + GetRange(), UriKind.Relative));
        }

        private void hlbParks_Tap(object sender, GestureEventArgs e)
        {
            NavigationService.Navigate(new Uri("/SearchResult.xaml?search=parks&range=" + GetRange(), UriKind.Relative));
        }

        private void hlbGas_Tap(object sender, GestureEventArgs e)
        {
            NavigationService.Navigate(new Uri("/SearchResult.xaml?search=gasstation&range=" + GetRange(), UriKind.Relative));
        }

        private void hlbWeather_Tap(object sender, GestureEventArgs e)
        {
            NavigationService.Navigate(new Uri("/Weather.xaml", UriKind.Relative));
        }

        private void hlbBanks_Tap_1(object sender, GestureEventArgs e)
        {
            NavigationService.Navigate(new Uri("/SearchResult.xaml?search=bank&range=" + GetRange(), UriKind.Relative));
        }

        private void hlbTravelAgency_Tap(object sender, GestureEventArgs e)
        {
            NavigationService.Navigate(new Uri("/SearchResult.xaml?search=travelagency&range=" + GetRange(), UriKind.Relative));
        }

        
    }
}
