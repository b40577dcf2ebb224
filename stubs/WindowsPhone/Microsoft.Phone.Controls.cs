// Stand-in for the Windows Phone SDK: the frame, pages and navigation (Microsoft.Phone.Controls,
// System.Windows.Navigation) and the toolkit's ListPicker and ToggleSwitch, with only the members
// that the app and its XAML use.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Xml.Linq;

namespace System.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(Uri uri, object content)
        {
            Uri = uri;
            Content = content;
        }

        public Uri Uri { get; private set; }
        public object Content { get; private set; }
    }

    public class NavigationFailedEventArgs : EventArgs
    {
        public NavigationFailedEventArgs(Uri uri, Exception exception)
        {
            Uri = uri;
            Exception = exception;
        }

        public Uri Uri { get; private set; }
        public Exception Exception { get; private set; }
        public bool Handled { get; set; }
    }

    public sealed class NavigationContext
    {
        internal NavigationContext(IDictionary<string, string> queryString)
        {
            QueryString = queryString;
        }

        public IDictionary<string, string> QueryString { get; private set; }
    }

    public sealed class NavigationService
    {
        readonly Microsoft.Phone.Controls.PhoneApplicationFrame frame;

        internal NavigationService(Microsoft.Phone.Controls.PhoneApplicationFrame frame)
        {
            this.frame = frame;
        }

        public bool Navigate(Uri source)
        {
            return frame.Navigate(source);
        }
    }
}

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationPage : ContentControl
    {
        public NavigationService NavigationService { get; internal set; }
        public NavigationContext NavigationContext { get; internal set; }
        internal Uri Uri;

        protected internal virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }
    }

    public class PhoneApplicationFrame : ContentControl
    {
        readonly Stack<PhoneApplicationPage> journal = new Stack<PhoneApplicationPage>();
        readonly NavigationService navigationService;

        public PhoneApplicationFrame()
        {
            navigationService = new NavigationService(this);
        }

        public event EventHandler<NavigationEventArgs> Navigated;
        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        public bool CanGoBack
        {
            get { return journal.Count > 0; }
        }

        /// <summary>
        /// "/X.xaml?a=b": makes the page whose x:Class the resource X.xaml names and shows it.
        /// </summary>
        public bool Navigate(Uri source)
        {
            // Navigation finishes before Navigate returns, with OnNavigatedTo and Navigated
            // already run, whereas on Windows Phone navigation is asynchronous and completes
            // later.
            string[] parts = source.OriginalString.Split(new[] { '?' }, 2);
            Assembly assembly = Application.Current.GetType().Assembly;
            XElement xaml = XamlLoader.Read(assembly, parts[0].TrimStart('/'));
            Type type = xaml == null ? null : assembly.GetType((string)xaml.Attribute(XamlLoader.Xaml + "Class"));
            if (type == null)
            {
                if (NavigationFailed != null)
                {
                    NavigationFailed(this, new NavigationFailedEventArgs(source, new InvalidOperationException("No XAML resource for " + source)));
                }
                return false;
            }
            PhoneApplicationPage page = (PhoneApplicationPage)Activator.CreateInstance(type);
            page.Uri = source;
            page.NavigationService = navigationService;
            page.NavigationContext = new NavigationContext((parts.Length > 1 ? parts[1] : "").Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(pair => pair.Split(new[] { '=' }, 2))
                .ToDictionary(pair => Uri.UnescapeDataString(pair[0]), pair => pair.Length > 1 ? Uri.UnescapeDataString(pair[1]) : ""));
            if (Content is PhoneApplicationPage)
            {
                journal.Push((PhoneApplicationPage)Content);
            }
            Show(page);
            return true;
        }

        public void GoBack()
        {
            Show(journal.Pop());
        }

        void Show(PhoneApplicationPage page)
        {
            NavigationEventArgs e = new NavigationEventArgs(page.Uri, page);
            Content = page;
            page.OnNavigatedTo(e);
            if (Navigated != null)
            {
                Navigated(this, e);
            }
        }
    }

    public class ListPicker : Control
    {
        public ListPicker()
        {
            Items = new List<object>();
        }

        public IList<object> Items { get; private set; }
        /// <summary>
        /// Any index is stored unchecked here, and SelectedItem then gives null, whereas the
        /// toolkit's ListPicker throws when set to an index outside its items.
        /// </summary>
        public int SelectedIndex { get; set; }

        public object SelectedItem
        {
            get { return SelectedIndex >= 0 && SelectedIndex < Items.Count ? Items[SelectedIndex] : null; }
        }
    }

    public class ToggleSwitch : ContentControl
    {
        bool? isChecked = false;

        public object Header { get; set; }

        public event EventHandler<RoutedEventArgs> Checked;
        public event EventHandler<RoutedEventArgs> Unchecked;

        public bool? IsChecked
        {
            get { return isChecked; }
            set
            {
                if (isChecked == value)
                {
                    return;
                }
                isChecked = value;
                // Setting null raises Unchecked here, whereas the toolkit's ToggleSwitch raises
                // Indeterminate for null.
                EventHandler<RoutedEventArgs> handler = value == true ? Checked : Unchecked;
                if (handler != null)
                {
                    handler(this, new RoutedEventArgs());
                }
            }
        }
    }
}
