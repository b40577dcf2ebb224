// Stand-in for the Windows Phone SDK: the phone's services that the app uses. The GPS reads the
// device position from PHONE_LOCATION ("lat,lng"; unset, the location service is off), the
// application settings are kept in a file in the app's folder, and the phone's network sends the
// Google hosts that the app calls to a base URL on this machine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Threading;
using System.Xml.Linq;

namespace System.Device.Location
{
    public enum GeoPositionAccuracy
    {
        Default,
        High
    }

    public enum GeoPositionStatus
    {
        Ready,
        Initializing,
        NoData,
        Disabled
    }

    public enum GeoPositionPermission
    {
        Unknown,
        Granted,
        Denied
    }

    public class GeoCoordinate
    {
        public GeoCoordinate(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; private set; }
        public double Longitude { get; private set; }

        public override string ToString()
        {
            return Latitude.ToString(CultureInfo.InvariantCulture) + ", " + Longitude.ToString(CultureInfo.InvariantCulture);
        }
    }

    public class GeoPosition<T>
    {
        public GeoPosition(T location)
        {
            Location = location;
        }

        public T Location { get; private set; }
    }

    public class GeoPositionStatusChangedEventArgs : EventArgs
    {
        public GeoPositionStatusChangedEventArgs(GeoPositionStatus status)
        {
            Status = status;
        }

        public GeoPositionStatus Status { get; private set; }
    }

    public class GeoCoordinateWatcher
    {
        readonly GeoCoordinate device;

        public GeoCoordinateWatcher(GeoPositionAccuracy desiredAccuracy)
        {
            string text = Environment.GetEnvironmentVariable("PHONE_LOCATION");
            if (string.IsNullOrEmpty(text))
            {
                Status = GeoPositionStatus.Disabled;
                Permission = GeoPositionPermission.Denied;
                return;
            }
            double[] parts = text.Split(',').Select(part => double.Parse(part, CultureInfo.InvariantCulture)).ToArray();
            device = new GeoCoordinate(parts[0], parts[1]);
            Status = GeoPositionStatus.NoData;
            Permission = GeoPositionPermission.Granted;
        }

        public GeoPositionStatus Status { get; private set; }
        public GeoPositionPermission Permission { get; private set; }
        public GeoPosition<GeoCoordinate> Position { get; private set; }

        public event EventHandler<GeoPositionStatusChangedEventArgs> StatusChanged;

        /// <summary>
        /// The fix, or the service being off, comes later through StatusChanged on the dispatcher.
        /// </summary>
        public void Start()
        {
            Dispatcher.Current.BeginInvoke(() =>
            {
                Status = device == null ? GeoPositionStatus.Disabled : GeoPositionStatus.Ready;
                Position = new GeoPosition<GeoCoordinate>(device);
                if (StatusChanged != null)
                {
                    StatusChanged(this, new GeoPositionStatusChangedEventArgs(Status));
                }
            });
        }

        public void Stop()
        {
        }
    }
}

namespace System.IO.IsolatedStorage
{
    public sealed class IsolatedStorageSettings
    {
        static IsolatedStorageSettings applicationSettings;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        static string FilePath
        {
            get { return Path.Combine(AppContext.BaseDirectory, "ApplicationSettings.xml"); }
        }

        /// <summary>
        /// Loaded from the app's folder on first use.
        /// </summary>
        public static IsolatedStorageSettings ApplicationSettings
        {
            get
            {
                if (applicationSettings == null)
                {
                    applicationSettings = new IsolatedStorageSettings();
                    if (File.Exists(FilePath))
                    {
                        foreach (XElement setting in XDocument.Load(FilePath).Root.Elements("Setting"))
                        {
                            applicationSettings.values[(string)setting.Attribute("Key")] = Convert.ChangeType(setting.Value, Type.GetType((string)setting.Attribute("Type")), CultureInfo.InvariantCulture);
                        }
                    }
                }
                return applicationSettings;
            }
        }

        public object this[string key]
        {
            get { return values[key]; }
            set { values[key] = value; }
        }

        public bool Contains(string key)
        {
            return values.ContainsKey(key);
        }

        public bool Remove(string key)
        {
            return values.Remove(key);
        }

        public void Save()
        {
            new XElement("Settings", values.Select(pair => new XElement("Setting",
                new XAttribute("Key", pair.Key),
                new XAttribute("Type", pair.Value.GetType().FullName),
                Convert.ToString(pair.Value, CultureInfo.InvariantCulture)))).Save(FilePath);
        }
    }
}

namespace WindowsPhone
{
    /// <summary>
    /// The phone's network: the Google hosts that the app calls are sent to a base URL on this
    /// machine, so that the app's own HttpWebRequest code runs unchanged.
    /// </summary>
    public static class PhoneNetwork
    {
        static Uri baseUri;

        /// <summary>
        /// A prefix registers only once, so a later call points the same prefixes elsewhere.
        /// </summary>
        public static void PointAt(string baseUrl)
        {
            if (baseUri == null)
            {
                foreach (string prefix in new[] { "http://maps.googleapis.com/", "https://maps.googleapis.com/", "http://www.google.com/" })
                {
                    WebRequest.RegisterPrefix(prefix, new Redirect());
                }
            }
            baseUri = new Uri(baseUrl);
        }

        sealed class Redirect : IWebRequestCreate
        {
            public WebRequest Create(Uri uri)
            {
                return WebRequest.CreateHttp(new Uri(baseUri, uri.PathAndQuery));
            }
        }
    }
}
