// Stand-in for the Windows Phone SDK: the application service, the phone's tasks, the map control
// and the ad control (Microsoft.Phone.*, Microsoft.Advertising), with only the members that the app
// and its XAML use. The tasks write what the phone would show to standard output; the ad control
// shows nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Device.Location;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode
    {
        Enabled,
        Disabled
    }

    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ActivatedEventArgs : EventArgs
    {
    }

    public class DeactivatedEventArgs : EventArgs
    {
    }

    public class ClosingEventArgs : EventArgs
    {
    }

    public class PhoneApplicationService
    {
        public PhoneApplicationService()
        {
            Current = this;
        }

        public static PhoneApplicationService Current { get; private set; }
        public IdleDetectionMode UserIdleDetectionMode { get; set; }

        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        /// <summary>
        /// What the phone does when the user starts the app.
        /// </summary>
        public void Launch()
        {
            if (Launching != null)
            {
                Launching(this, new LaunchingEventArgs());
            }
        }

        /// <summary>
        /// What the phone does when the app closes: Closing, then the settings are saved.
        /// </summary>
        public void Close()
        {
            if (Closing != null)
            {
                Closing(this, new ClosingEventArgs());
            }
            IsolatedStorageSettings.ApplicationSettings.Save();
        }
    }
}

namespace Microsoft.Phone.Tasks
{
    public class PhoneCallTask
    {
        public string PhoneNumber { get; set; }

        public void Show()
        {
            Console.WriteLine("[call] " + PhoneNumber);
        }
    }

    public class LabeledMapLocation
    {
        public LabeledMapLocation(string label, GeoCoordinate location)
        {
            Label = label;
            Location = location;
        }

        public string Label { get; private set; }
        public GeoCoordinate Location { get; private set; }
    }

    public class BingMapsDirectionsTask
    {
        public LabeledMapLocation Start { get; set; }
        public LabeledMapLocation End { get; set; }

        public void Show()
        {
            Console.WriteLine("[directions] from " + Start.Label + " (" + Start.Location + ") to " + End.Label + " (" + End.Location + ")");
        }
    }
}

namespace Microsoft.Phone.Controls.Maps
{
    public class Map : Control
    {
        public Map()
        {
            Children = new List<UIElement>();
        }

        public IList<UIElement> Children { get; private set; }
        public GeoCoordinate Center { get; private set; }
        public double ZoomLevel { get; private set; }

        public void SetView(GeoCoordinate center, double zoomLevel)
        {
            Center = center;
            ZoomLevel = zoomLevel;
        }

        internal override IList VisualChildren
        {
            get { return (IList)Children; }
        }
    }

    public class MapTileLayer : FrameworkElement
    {
    }

    public class Pushpin : ContentControl
    {
        public GeoCoordinate Location { get; set; }
    }
}

namespace Microsoft.Phone.Controls.Maps.Platform
{
    public class Credentials
    {
    }
}

namespace Microsoft.Phone.Controls.Maps.Core
{
    public class TileSource
    {
    }
}

namespace Microsoft.Advertising.Mobile.UI
{
    public class AdControl : Control
    {
    }
}
