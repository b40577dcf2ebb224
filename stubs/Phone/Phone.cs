// The stand-in phone: it starts the app as a Windows Phone does (App, Launching, the manifest's
// page), runs the UI dispatcher, prints what the screen shows, and performs the user's actions.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Controls.Maps;
using Microsoft.Phone.Shell;
using TravelMate;

namespace WindowsPhone
{
    public class Phone
    {
        Uri uri;

        public App App { get; private set; }
        public bool Closed { get; private set; }

        public PhoneApplicationFrame Frame
        {
            get { return App.RootFrame; }
        }

        public PhoneApplicationPage Page
        {
            get { return (PhoneApplicationPage)Frame.Content; }
        }

        public static Phone Start()
        {
            Phone phone = new Phone { App = new App() };
            phone.Frame.Navigated += (sender, e) => phone.uri = e.Uri;
            PhoneApplicationService.Current.Launch();
            XElement task = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Properties", "WMAppManifest.xml")).Descendants("DefaultTask").First();
            phone.Frame.Navigate(new Uri("/" + (string)task.Attribute("NavigationPage"), UriKind.Relative));
            return phone;
        }

        /// <summary>
        /// Runs the dispatcher until it has been idle for a while, or until the condition holds.
        /// </summary>
        public bool Run(Func<bool> until = null)
        {
            return Dispatcher.Run(TimeSpan.FromSeconds(until == null ? 1 : 10), until);
        }

        public void Close()
        {
            Closed = true;
            PhoneApplicationService.Current.Close();
        }

        /// <summary>
        /// Queues one user action: tap NAME-or-text, type NAME TEXT, pick NAME INDEX, toggle NAME,
        /// select LIST INDEX, back.
        /// </summary>
        public void Do(string action)
        {
            Frame.Dispatcher.BeginInvoke(() => Perform(action));
        }

        void Perform(string action)
        {
            string[] words = action.Trim().Split(new[] { ' ' }, 2);
            string rest = words.Length > 1 ? words[1] : "";
            if (words[0] == "back")
            {
                if (Frame.CanGoBack)
                {
                    Frame.GoBack();
                }
                else
                {
                    Close();
                }
                return;
            }
            if (!new[] { "tap", "type", "pick", "toggle", "select" }.Contains(words[0]))
            {
                Console.WriteLine("[phone] unknown action: " + action);
                return;
            }
            string[] args = rest.Split(new[] { ' ' }, 2);
            string target = words[0] == "tap" ? rest : args[0];
            // The target is found by x:Name or by shown text rather than by a touch position, so
            // an element covered by another one still receives the action, unlike a tap on a real
            // screen.
            UIElement element = Find(target);
            if (element == null)
            {
                Console.WriteLine("[phone] nothing on the screen is called " + target);
            }
            else if (element is Control && !((Control)element).IsEnabled)
            {
                // A disabled control gets a printed note here, whereas a phone ignores a touch on
                // it without a word.
                Console.WriteLine("[phone] " + target + " is disabled");
            }
            else if (words[0] == "tap")
            {
                element.RaiseTap();
            }
            else if (words[0] == "type")
            {
                ((TextBox)element).Text = args.Length > 1 ? args[1] : "";
            }
            else if (words[0] == "pick")
            {
                ((ListPicker)element).SelectedIndex = int.Parse(args[1]);
            }
            else if (words[0] == "toggle")
            {
                ((ToggleSwitch)element).IsChecked = ((ToggleSwitch)element).IsChecked != true;
            }
            else
            {
                ((ListBox)element).SelectedIndex = int.Parse(args[1]);
                ((UIElement)VisualTreeHelper.GetChild(element, int.Parse(args[1]))).RaiseTap();
            }
        }

        /// <summary>
        /// The first visible element with that name or showing that text.
        /// </summary>
        public UIElement Find(string nameOrText)
        {
            return Visible(Page).FirstOrDefault(e => (e is FrameworkElement && ((FrameworkElement)e).Name == nameOrText) || Shown(e) == nameOrText);
        }

        static IEnumerable<UIElement> Visible(UIElement element)
        {
            // Only Collapsed hides an element here, so one with zero opacity or outside the screen
            // still counts as shown and can be acted on, unlike on a real phone.
            if (element.Visibility == Visibility.Collapsed)
            {
                yield break;
            }
            yield return element;
            foreach (UIElement child in Children(element).SelectMany(Visible))
            {
                yield return child;
            }
        }

        static List<UIElement> Children(UIElement element)
        {
            return Enumerable.Range(0, VisualTreeHelper.GetChildrenCount(element)).Select(i => (UIElement)VisualTreeHelper.GetChild(element, i)).ToList();
        }

        static string Shown(UIElement element)
        {
            if (element is TextBlock)
            {
                return ((TextBlock)element).Text;
            }
            if (element is ContentControl && ((ContentControl)element).Content is string)
            {
                return (string)((ContentControl)element).Content;
            }
            return null;
        }

        public void Print(TextWriter output)
        {
            output.WriteLine("=== " + uri);
            Print(Page, "", output);
        }

        void Print(UIElement element, string indent, TextWriter output)
        {
            if (element.Visibility == Visibility.Collapsed)
            {
                return;
            }
            string name = element is FrameworkElement ? ((FrameworkElement)element).Name : null;
            string shown = Describe(element);
            if (shown != null)
            {
                output.WriteLine(indent + (string.IsNullOrEmpty(name) ? "" : name + ": ") + shown.Replace(Environment.NewLine, Environment.NewLine + indent + "    ")
                    + (element is Control && !((Control)element).IsEnabled ? " (disabled)" : ""));
            }
            List<UIElement> children = Children(element);
            if (element is StackPanel && ((StackPanel)element).Orientation == Orientation.Horizontal && children.All(c => c is TextBlock))
            {
                output.WriteLine(indent + string.Join(" ", children.Select(c => ((TextBlock)c).Text)));
                return;
            }
            for (int i = 0; i < children.Count; i++)
            {
                if (element is ListBox)
                {
                    output.WriteLine(indent + name + "[" + i + "]:");
                }
                Print(children[i], element is ListBox || element is Pushpin ? indent + "    " : indent, output);
            }
        }

        static string Describe(UIElement element)
        {
            if (element is TextBlock)
            {
                return ((TextBlock)element).Text.Trim() == "" ? null : ((TextBlock)element).Text;
            }
            if (element is TextBox)
            {
                return "text box \"" + ((TextBox)element).Text + "\"";
            }
            if (element is Button || element is HyperlinkButton)
            {
                return (element is Button ? "button \"" : "link \"") + ((ContentControl)element).Content + "\"";
            }
            if (element is ListPicker)
            {
                ListPicker picker = (ListPicker)element;
                return "picked \"" + picker.SelectedItem + "\" (" + (picker.SelectedIndex + 1) + " of " + picker.Items.Count + ")";
            }
            if (element is ToggleSwitch)
            {
                ToggleSwitch toggle = (ToggleSwitch)element;
                return "switch \"" + toggle.Header + "\" " + (toggle.IsChecked == true ? "on" : "off") + ", showing \"" + toggle.Content + "\"";
            }
            if (element is Image && ((Image)element).Source is BitmapImage)
            {
                return "image " + ((BitmapImage)((Image)element).Source).UriSource;
            }
            if (element is ListBox)
            {
                return "list of " + Children(element).Count + " items";
            }
            if (element is Map)
            {
                Map map = (Map)element;
                return map.Center == null ? "map" : "map centred on " + map.Center + ", zoom " + map.ZoomLevel;
            }
            if (element is Pushpin)
            {
                return "pushpin at " + ((Pushpin)element).Location + ":";
            }
            return null;
        }
    }
}
