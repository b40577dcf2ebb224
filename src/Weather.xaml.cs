/*
 * Shows weather for the location held by the App. On navigation it builds a query URL from that
 * location and sends it asynchronously, then parses the XML reply and fills the page title, the
 * current-condition text and image, and up to four forecast day slots. Control passes from
 * OnNavigatedTo to SendQuery, then to ReadWebRequestCallback on a background thread, and finally
 * to ParseResults on the UI thread through the Dispatcher. Unit_System is the only state shared
 * between steps: ParseResults sets it from the reply before formatting forecasts, which read it to
 * know the scale of the numbers. Any exception along the way is caught, which stops the remaining
 * updates without reporting anything.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Xml.Linq;
using Microsoft.Phone.Controls;

namespace TravelMate
{
    public partial class Weather : PhoneApplicationPage
    {
        
        public Weather()
        {

            InitializeComponent();


        }

        /// <summary>
        /// Unit system named by the last parsed reply. It stays empty until a reply with forecast
        /// information arrives. Forecast formatting treats the value "SI" as Celsius and anything
        /// else, empty included, as Fahrenheit.
        /// </summary>
        private string Unit_System = "";


        protected override void OnNavigatedTo( NavigationEventArgs e )
        {
            base.OnNavigatedTo( e );

            // The location text from the App is escaped into the weather query value.
            String url = "http://www.google.com/ig/api?weather=";

            String myLocation = ( App.Current as App ).MyLocation;
            // A null location becomes an empty query value rather than making EscapeDataString
            // throw.
            url += Uri.EscapeDataString( myLocation ?? "" );
            SendQuery( url);

        }



        private void SendQuery( String myurl )
        {
            // The Uri constructor throws on a malformed string, and nothing here catches that, so
            // the exception reaches OnNavigatedTo's caller.
            Uri url = new Uri( myurl );
            HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create( url );
            // The request itself travels as the async state, so the callback can recover it to end
            // the call.
            httpRequest.BeginGetResponse( ReadWebRequestCallback, httpRequest );
        }

        private void ReadWebRequestCallback( IAsyncResult callbackResult )
        {

            try
            {

                HttpWebRequest myRequest = (HttpWebRequest)callbackResult.AsyncState;
                // EndGetResponse throws for a failed request, such as no network or an error
                // status. The outer catch absorbs that, and the page keeps whatever it showed
                // before.
                HttpWebResponse myResponse = (HttpWebResponse)myRequest.EndGetResponse( callbackResult );
                using ( StreamReader httpwebStreamReader = new StreamReader( myResponse.GetResponseStream() ) )
                {
                    string results = httpwebStreamReader.ReadToEnd();
                    // Controls can only be touched on the UI thread, and this callback runs on a
                    // background thread, so parsing is posted to the Dispatcher. The text is read
                    // into a local first so the lambda does not depend on the stream after it is
                    // disposed. A reply that does not parse is swallowed there as well.
                    Dispatcher.BeginInvoke( () =>
                    {
                        try
                        {
                            ParseResults( results );
                        }
                        catch ( Exception )
                        {
                        }
                    } );
                }
                // Closing the response releases the connection once its body has been fully read
                // into results.
                myResponse.Close();
            }
            catch ( Exception )
            {


            }

        }        

        private void ParseResults( string results )
        {
            // An empty body means there is nothing to parse, so the page keeps its defaults.
            if ( string.IsNullOrEmpty( results ) )
            {
                return;
            }
            
            // Only the first entry found is used, to set the title and unit system.
            List<WeatherInfo> weatherinfo = new List<WeatherInfo>();
            
            // XDocument.Parse throws on malformed XML, and the queries below throw on a root with
            // no weather element; the caller swallows either, so the page keeps its defaults.
            XDocument doc = XDocument.Parse( results );
            // When the reply carries a problem_cause element, city and unit are skipped and
            // Unit_System keeps its earlier value. The current-condition and forecast queries
            // below still run regardless.
            if ( doc.Root.Element( "problem_cause" ) == null )
            {
                var currentList = from c in doc.Root.Element( "weather" ).Elements()
                                  where c.Name == "forecast_information"
                                  select c;

                foreach ( var curr in currentList )
                {
                    WeatherInfo weather = new WeatherInfo();
                    // Each field is read from a child's data attribute. A missing child or
                    // attribute throws, which ends parsing at this point.
                    weather.City = curr.Element( "city" ).Attribute( "data" ).Value;
                    weather.Forecast_date = curr.Element( "forecast_date" ).Attribute( "data" ).Value;
                    weather.Unit_system = curr.Element( "unit_system" ).Attribute( "data" ).Value;
                    weatherinfo.Add( weather );
                }

            }
            
            
            if ( weatherinfo.Count > 0 )
            {
                PageTitle.Text = weatherinfo[0].City;
                // This must be set before the forecast section below, because that section reads
                // it to choose labels and the conversion direction.
                Unit_System = weatherinfo[0].Unit_system;
            }

            List<WeatherCurrent> weathercurrent = new List<WeatherCurrent>();

            // The whole weather element is scanned again, once per element kind, instead of in a
            // single pass.
            var currentWeatherList = from c in doc.Root.Element( "weather" ).Elements()
                              where c.Name == "current_conditions"
                              select c;

            foreach ( var curr in currentWeatherList )
                {
                    WeatherCurrent weather = new WeatherCurrent();
                    weather.Condition = curr.Element( "condition" ).Attribute( "data" ).Value;
                    weather.Temp_c = curr.Element( "temp_c" ).Attribute( "data" ).Value;
                    weather.Temp_f = curr.Element( "temp_f" ).Attribute( "data" ).Value;
                    weather.Wind_condition = curr.Element( "wind_condition" ).Attribute( "data" ).Value;
                    weather.Icon = curr.Element( "icon" ).Attribute( "data" ).Value;
                    weathercurrent.Add( weather );
                }

            if ( weathercurrent.Count > 0 )
                {
                    
                        // Both scales come straight from the reply here, so no conversion is done.
                        // An example result is "Sunny  68 F / 20 C", then a new line and the wind
                        // text.
                        tbCondition0.Text = weathercurrent[0].Condition + "  " + weathercurrent[0].Temp_f + " F / " + weathercurrent[0].Temp_c + " C" + Environment.NewLine + weathercurrent[0].Wind_condition;
                        // The condition is upper-cased because GetImageURI matches only upper-case
                        // keys.
                        Uri source0 = GetImageURI( weathercurrent[0].Condition.ToUpper() );
                                    
                        // The bitmap is built from a relative path into the app's own Images
                        // folder.
                        BitmapImage myBitmapImage0 = new BitmapImage( source0 );
                        image0.Source = myBitmapImage0;
                }



            List<WeatherForecast> weatherforecast = new List<WeatherForecast>();

            var forecastsList = from c in doc.Root.Element( "weather" ).Elements()
                                  where c.Name == "forecast_conditions"
                                  select c;

            foreach ( var forecast in forecastsList )
            {
                WeatherForecast weather = new WeatherForecast();
                weather.Day_of_week = forecast.Element( "day_of_week" ).Attribute( "data" ).Value;
                weather.Low = forecast.Element( "low" ).Attribute( "data" ).Value;
                weather.High = forecast.Element( "high" ).Attribute( "data" ).Value;
                weather.Condition = forecast.Element( "condition" ).Attribute( "data" ).Value;
                weather.Icon = forecast.Element( "icon" ).Attribute( "data" ).Value;
                weatherforecast.Add( weather );
            }

            // There are four fixed forecast slots, filled in reply order. The counter j guards
            // each slot after the first. With a reply of two forecasts, j=1 passes and fills slot
            // 2, then j=2 fails, so slots 3 and 4 stay untouched.
            if ( weatherforecast.Count > 0 )
            {
                int j = 0;
                tbDay1.Text = weatherforecast[0].Day_of_week;
                tbCondition1.Text = weatherforecast[0].Condition + Environment.NewLine + weatherforecast[0].Low + ( ( Unit_System == "SI" ) ? " C " : " F " ) + " | " + weatherforecast[0].High + ( ( Unit_System == "SI" ) ? " C " : " F " ) + "     " + ( ( Unit_System == "SI" ) ? ConvertCelsiusToFahrenheit( Convert.ToDouble( weatherforecast[0].Low ) ) + " F " : ConvertFahrenheitToCelsius( Convert.ToDouble( weatherforecast[0].Low ) ) + " C " ) + " | " + ( ( Unit_System == "SI" ) ? ConvertCelsiusToFahrenheit( Convert.ToDouble( weatherforecast[0].High ) ) + " F " : ConvertFahrenheitToCelsius( Convert.ToDouble( weatherforecast[0].High ) ) + " C " );
                Uri source1 = GetImageURI( weatherforecast[0].Condition.ToUpper() );

                BitmapImage myBitmapImage1 = new BitmapImage( source1 );
                image1.Source = myBitmapImage1;
                
                j++;
                // Slot 2 is filled only if the reply had at least two forecast entries.
                if ( j < weatherforecast.Count )
                {
                    tbDay2.Text = weatherforecast[1].Day_of_week;
                    tbCondition2.Text = weatherforecast[1].Condition + Environment.NewLine + weatherforecast[1].Low + ( ( Unit_System == "SI" ) ? " C " : " F " ) + " | " + weatherforecast[1].High + ( ( Unit_System == "SI" ) ? " C " : " F " ) + "     " + ( ( Unit_System == "SI" ) ? ConvertCelsiusToFahrenheit( Convert.ToDouble( weatherforecast[1].Low ) ) + " F " : ConvertFahrenheitToCelsius( Convert.ToDouble( weatherforecast[1].Low ) ) + " C " ) + " | " + ( ( Unit_System == "SI" ) ? ConvertCelsiusToFahrenheit( Convert.ToDouble( weatherforecast[1].High ) ) + " F " : ConvertFahrenheitToCelsius( Convert.ToDouble( weatherforecast[1].High ) ) + " C " );
                    Uri source2 = GetImageURI( weatherforecast[1].Condition.ToUpper() );

                    BitmapImage myBitmapImage2 = new BitmapImage( source2 );
                    image2.Source = myBitmapImage2;
                }
                j++;
                // Slot 3 needs at least three entries.
                if ( j < weatherforecast.Count )
                {
                    tbDay3.Text = weatherforecast[2].Day_of_week;
                    tbCondition3.Text = weatherforecast[2].Condition + Environment.NewLine + weatherforecast[2].Low + ( ( Unit_System == "SI" ) ? " C " : " F " ) + " | " + weatherforecast[2].High + ( ( Unit_System == "SI" ) ? " C " : " F " ) + "     " + ( ( Unit_System == "SI" ) ? ConvertCelsiusToFahrenheit( Convert.ToDouble( weatherforecast[2].Low ) ) + " F " : ConvertFahrenheitToCelsius( Convert.ToDouble( weatherforecast[2].Low ) ) + " C " ) + " | " + ( ( Unit_System == "SI" ) ? ConvertCelsiusToFahrenheit( Convert.ToDouble( weatherforecast[2].High ) ) + " F " : ConvertFahrenheitToCelsius( Convert.ToDouble( weatherforecast[2].High ) ) + " C " );
                    Uri source3 = GetImageURI( weatherforecast[2].Condition.ToUpper() );

                    BitmapImage myBitmapImage3 = new BitmapImage( source3 );
                    image3.Source = myBitmapImage3;
                }
                j++;
                // Slot 4 needs at least four entries. Any further forecasts in the reply are
                // ignored.
                if ( j < weatherforecast.Count )
                {
                    tbDay4.Text = weatherforecast[3].Day_of_week;
                    tbCondition4.Text = weatherforecast[3].Condition + Environment.NewLine + weatherforecast[3].Low + ( ( Unit_System == "SI" ) ? " C " : " F " ) + " | " + weatherforecast[3].High + ( ( Unit_System == "SI" ) ? " C " : " F " ) + "     " + ( ( Unit_System == "SI" ) ? ConvertCelsiusToFahrenheit( Convert.ToDouble( weatherforecast[3].Low ) ) + " F " : ConvertFahrenheitToCelsius( Convert.ToDouble( weatherforecast[3].Low ) ) + " C " ) + " | " + ( ( Unit_System == "SI" ) ? ConvertCelsiusToFahrenheit( Convert.ToDouble( weatherforecast[3].High ) ) + " F " : ConvertFahrenheitToCelsius( Convert.ToDouble( weatherforecast[3].High ) ) + " C " );
                    Uri source4 = GetImageURI( weatherforecast[3].Condition.ToUpper() );

                    BitmapImage myBitmapImage4 = new BitmapImage( source4 );
                    image4.Source = myBitmapImage4;
                }
            }




        }
        
        

        /// <summary>
        /// Maps upper-case condition text to an icon path. Matching is exact, so extra spaces or
        /// other wording find no case. Several conditions share one icon; for instance, showers,
        /// light rain, freezing drizzle and windy all map to rain.png.
        /// </summary>
        private Uri GetImageURI( string condition )
        {
            string iconpath = "";
            // A condition that matches no case leaves iconpath unchanged from its initial value.
            switch ( condition )
            {
                case "PARTLY SUNNY":
                    iconpath = "/Images/partly_cloudy.png";
                    break;

                case "SCATTERED THUNDERSTORMS":
                    iconpath = "/Images/thunderstorm.png";
                    break;

                case "SHOWERS":
                    iconpath = "/Images/rain.png";
                    break;

                case "SCATTERED SHOWERS":
                    iconpath = "/Images/rain.png";
                    break;

                case "RAIN AND SNOW":
                    iconpath = "/Images/rain.png";
                    break;

                case "OVERCAST":
                    iconpath = "/Images/cloudy.png";
                    break;

                case "LIGHT SNOW":
                    iconpath = "/Images/chance_of_snow.png";
                    break;

                case "FREEZING DRIZZLE":
                    iconpath = "/Images/rain.png";
                    break;

                case "CHANCE OF SHOWERS":
                    iconpath = "/Images/chance_of_rain.png";
                    break;

                case "CHANCE OF RAIN":
                    iconpath = "/Images/chance_of_rain.png";
                    break;

                case "SUNNY":
                    iconpath = "/Images/sunny.png";
                    break;

                case "CLEAR":
                    iconpath = "/Images/sunny.png";
                    break;

                case "MOSTLY SUNNY":
                    iconpath = "/Images/mostly_sunny.png";
                    break;

                case "PARTLY CLOUDY":
                    iconpath = "/Images/partly_cloudy.png";
                    break;

                case "MOSTLY CLOUDY":
                    iconpath = "/Images/mostly_cloudy.png";
                    break;

                case "CHANCE OF STORM":
                    iconpath = "/Images/chance_of_storm.png";
                    break;

                case "RAIN":
                    iconpath = "/Images/rain.png";
                    break;

                case "CHANCE OF SNOW":
                    iconpath = "/Images/chance_of_snow.png";
                    break;

                case "CLOUDY":
                    iconpath = "/Images/cloudy.png";
                    break;

                case "MIST":
                    iconpath = "/Images/mist.png";
                    break;

                case "STORM":
                    iconpath = "/Images/storm.png";
                    break;

                case "THUNDERSTORM":
                    iconpath = "/Images/thunderstorm.png";
                    break;

                case "CHANCE OF TSTORM":
                    iconpath = "/Images/chance_of_tstorm.png";
                    break;

                case "SLEET":
                    iconpath = "/Images/sleet.png";
                    break;

                case "SNOW":
                    iconpath = "/Images/snow.png";
                    break;

                case "ICY":
                    iconpath = "/Images/icy.png";
                    break;

                case "DUST":
                    iconpath = "/Images/dust.png";
                    break;

                case "FOG":
                    iconpath = "/Images/fog.png";
                    break;

                case "SMOKE":
                    iconpath = "/Images/smoke.png";
                    break;

                case "HAZE":
                    iconpath = "/Images/haze.png";
                    break;

                case "FLURRIES":
                    iconpath = "/Images/flurries.png";
                    break;

                case "LIGHT RAIN":
                    iconpath = "/Images/rain.png";
                    break;

                case "SNOW SHOWERS":
                    iconpath = "/Images/snow.png";
                    break;

                case "ICE/SNOW":
                    iconpath = "/Images/snow.png";
                    break;

                case "WINDY":
                    iconpath = "/Images/rain.png";
                    break;

                case "SCATTERED SNOW SHOWERS":
                    iconpath = "/Images/rain.png";
                    break;


            }

            // RelativeOrAbsolute lets the leading-slash path resolve as a resource within the app
            // package.
            Uri source = new Uri( iconpath, UriKind.RelativeOrAbsolute );
            return source;
        }
        /// <summary>
        /// Applies F = 1.8·C + 32 and rounds to a whole degree. For example, 20 becomes 36 + 32 =
        /// 68. Math.Round rounds halves to the nearest even number, so 22.5 gives 22.
        /// </summary>
        public string ConvertCelsiusToFahrenheit( double c )
        {
            double f = 1.8 * c + 32;
            return Math.Round( f ).ToString();
        }
        public string ConvertFahrenheitToCelsius( double f )
        {
            // The 5.0/9.0 literals keep the division in floating point, since 5/9 in integers
            // would be 0. For example, 50 F becomes (5/9)·18 = 10.
            double c = ( 5.0 / 9.0 ) * ( f - 32 );
            // The result is rounded to a whole degree, with halves going to the even neighbour,
            // and returned as text for direct concatenation into the forecast line.
            return Math.Round( c ).ToString();
        }

    }
}
