/*
 * Shows and stores one location-permission switch. The constructor reads the "EnableLocation"
 * value from isolated storage settings, and the Checked and Unchecked handlers write the new value
 * back. SetContent keeps the switch label in step with its state. The Next button goes to the main
 * page.
 */
using System;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

namespace TravelMate
{
    public partial class Privacy : PhoneApplicationPage
    {
        public Privacy()
        {
            InitializeComponent();
            if (IsolatedStorageSettings.ApplicationSettings.Contains("EnableLocation"))
            {
                toggleSwitchLocation.IsChecked = (bool)IsolatedStorageSettings.ApplicationSettings["EnableLocation"];

            }
            else
            {
                // When the key has never been stored, the switch starts on.
                toggleSwitchLocation.IsChecked = true;
            }
            SetContent();
        }

        private void SetContent()
        {
            // Reads IsChecked.Value, so the switch must hold true or false, not null, when this
            // runs.
            if (toggleSwitchLocation.IsChecked.Value)
            {
                toggleSwitchLocation.Content = "ON";
            }
            else
            {
                toggleSwitchLocation.Content = "OFF";
            }
        }

        private void toggleSwitchLocation_Checked(object sender, RoutedEventArgs e)
        {
            // The setting is written on each toggle, so leaving the page needs no separate save
            // step.
            IsolatedStorageSettings.ApplicationSettings["EnableLocation"] = true;
            SetContent();
        }

        private void toggleSwitchLocation_Unchecked(object sender, RoutedEventArgs e)
        {
            IsolatedStorageSettings.ApplicationSettings["EnableLocation"] = false;
            SetContent();
        }

        private void btnNext_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            SetContent();
            NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
        }
    }
}
