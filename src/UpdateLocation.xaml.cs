/*
 * Sets the user's position from a typed address. btnSet_Tap sends the text to the Google Geocoding
 * XML service. ReadWebRequestCallback reads the reply off the UI thread and passes it through the
 * Dispatcher to ParseResults. ParseResults stores the first result's latitude, longitude and
 * formatted address on App and returns to MainPage with set=1. btnReset_Tap returns with set=0
 * instead and is enabled only when the EnableLocation setting is stored as true.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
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
    public partial class UpdateLocation : PhoneApplicationPage
    {
        public UpdateLocation()
        {
            InitializeComponent();
        }





        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // A missing key counts as disabled, so the reset button stays off until the setting
            // has been saved as true.
            if (IsolatedStorageSettings.ApplicationSettings.Contains("EnableLocation"))
            {
                if ((bool)IsolatedStorageSettings.ApplicationSettings["EnableLocation"] == true)
                {
                    btnReset.IsEnabled = true;
                }
                else
                {
                    btnReset.IsEnabled = false;
                }
            }
            else
            {
                btnReset.IsEnabled = false;
            }
        }

        private void btnSet_Tap(object sender, GestureEventArgs e)
        {
            // Only this emptiness check trims; the request sends the text as typed, surrounding
            // spaces included.
            if (tbLocation.Text.Trim() == "")
            {
                MessageBox.Show("No address entered.");
                return;
            }

            // Escaping keeps spaces, commas and "&" inside the address value; "10 Main St" is sent
            // as 10%20Main%20St.
            string url = "http://maps.googleapis.com/maps/api/geocode/xml?address=" + Uri.EscapeDataString(tbLocation.Text) + "&sensor=true";

             SendQuery(url);
        }



        private void SendQuery(string myurl)
        {
            Uri uri = new Uri(myurl);
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            request.BeginGetResponse(ReadWebRequestCallback, request);

        }


        /// <summary>
        /// On a failure no navigation happens: the user is told and stays on this page.
        /// </summary>
        void ReadWebRequestCallback(IAsyncResult callbackResult)
        {
            // Failures in finishing or reading the request reach the catch below, which shows its
            // message through the Dispatcher because this callback is not on the UI thread.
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
                    MessageBox.Show("The address could not be looked up, try again later.");
                });
            }
        }


        /// <summary>
        /// Only the first result is used, so when several matches come back, the service's order
        /// decides which one becomes the position.
        /// </summary>
        void ParseResults(string results)
        {
            if (string.IsNullOrEmpty(results)) return;
            List<Place> Places =new List<Place>();
          
            XDocument xdoc = XDocument.Parse(results);
            var responseItems = from _result in xdoc.Descendants("result")
                                select new Place
                                {
                                    Vicinity = _result.Element("formatted_address").Value,
                                    Lat = _result.Element("geometry").Element("location").Element("lat").Value,
                                    Lng = _result.Element("geometry").Element("location").Element("lng").Value,

                                };

            foreach (Place place in responseItems)
            {
                // The formatted address fills both name and vicinity, and the distances are zero
                // with an empty reference, because only the position and address are kept.
                Places.Add(new Place(place.Vicinity, place.Vicinity, place.Lat, place.Lng, 0, 0, ""));
            }
            
            // With no result, App keeps its previous position, yet the navigation below still
            // passes set=1.
            if (Places.Count > 0)
            {
                (Application.Current as App).MyLat = Convert.ToDouble(Places[0].Lat, CultureInfo.InvariantCulture);
                (Application.Current as App).MyLng = Convert.ToDouble(Places[0].Lng, CultureInfo.InvariantCulture);
                (Application.Current as App).MyLocation = Places[0].Vicinity;
                
            }

           

            this.NavigationService.Navigate(new Uri("/MainPage.xaml?set=1", UriKind.Relative));
        }

       

        /// <summary>
        /// Returns with set=0 and leaves the coordinates stored on App unchanged here.
        /// </summary>
        private void btnReset_Tap(object sender, GestureEventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/MainPage.xaml?set=0", UriKind.Relative));
        }

        private void btnSettings_Tap(object sender, GestureEventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/Privacy.xaml", UriKind.Relative));
        }
    }
}
