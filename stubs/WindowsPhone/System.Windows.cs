// Stand-in for the Windows Phone SDK: the Silverlight core types (System.Windows) that the app and
// its XAML use, with only the members that they use, and the one UI dispatcher queue.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;

namespace System.Windows
{
    public enum Visibility
    {
        Visible,
        Collapsed
    }

    public enum TextAlignment
    {
        Center,
        Left,
        Right,
        Justify
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public class DependencyObject
    {
        public Dispatcher Dispatcher
        {
            get { return Dispatcher.Current; }
        }
    }

    public class UIElement : DependencyObject
    {
        public Visibility Visibility { get; set; }

        public event EventHandler<GestureEventArgs> Tap;

        /// <summary>
        /// What the phone does when the user taps the element.
        /// </summary>
        public void RaiseTap()
        {
            if (Tap != null)
            {
                Tap(this, new GestureEventArgs());
            }
        }

        internal virtual IList VisualChildren
        {
            get { return new UIElement[0]; }
        }
    }

    public class FrameworkElement : UIElement
    {
        readonly Dictionary<string, object> names = new Dictionary<string, object>();

        public string Name { get; set; }
        public double Height { get; set; }

        /// <summary>
        /// Only names that the XAML loader registered on this element are found, which means the
        /// component that was filled as root; on any other element the result is null, unlike
        /// Silverlight, where any element in the namescope finds the names.
        /// </summary>
        public object FindName(string name)
        {
            object element;
            return names.TryGetValue(name, out element) ? element : null;
        }

        internal void RegisterName(string name, object element)
        {
            names[name] = element;
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex)
        {
            ExceptionObject = ex;
        }

        public Exception ExceptionObject { get; private set; }
        public bool Handled { get; set; }
    }

    public class Application
    {
        public Application()
        {
            Current = this;
            Host = new SilverlightHost();
            ApplicationLifetimeObjects = new List<object>();
        }

        public static Application Current { get; private set; }
        public UIElement RootVisual { get; set; }
        public SilverlightHost Host { get; private set; }
        public IList ApplicationLifetimeObjects { get; private set; }

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        /// <summary>
        /// Fills the component from the XAML resource that the URI names ("/Assembly;component/X.xaml").
        /// </summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            string path = resourceLocator.OriginalString;
            string file = path.Substring(path.IndexOf(";component/") + ";component/".Length);
            XamlLoader.Fill(component, XamlLoader.Read(component.GetType().Assembly, file), component, null);
        }

        internal bool RaiseUnhandledException(Exception ex)
        {
            ApplicationUnhandledExceptionEventArgs args = new ApplicationUnhandledExceptionEventArgs(ex);
            if (UnhandledException != null)
            {
                UnhandledException(this, args);
            }
            return args.Handled;
        }
    }

    public static class MessageBox
    {
        /// <summary>
        /// Writes the text to standard output and returns at once with no result. Silverlight's
        /// MessageBox.Show blocks until the user closes the box and returns a MessageBoxResult.
        /// </summary>
        public static void Show(string messageBoxText)
        {
            Console.WriteLine("[message] " + messageBoxText);
        }
    }
}

namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        public SilverlightHost()
        {
            Settings = new Settings();
        }

        public Settings Settings { get; private set; }
    }

    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }
}

namespace System.Windows.Threading
{
    public sealed class Dispatcher
    {
        internal static readonly Dispatcher Current = new Dispatcher();
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();

        /// <summary>
        /// Only queues the action, and returns no DispatcherOperation as Silverlight does. Nothing
        /// runs until Dispatcher.Run takes it from the one queue that every element's Dispatcher
        /// shares.
        /// </summary>
        public void BeginInvoke(Action a)
        {
            queue.Add(a);
        }

        /// <summary>
        /// Runs the UI queue on the calling thread until nothing has come for the idle time, or,
        /// with a condition, until it holds and the queue is empty (false when the wait timed
        /// out). An exception raises Application.UnhandledException and, unless handled, ends the
        /// app: it is thrown.
        /// </summary>
        public static bool Run(TimeSpan idle, Func<bool> until = null)
        {
            Action next;
            while (until == null || !until() || queue.Count > 0)
            {
                if (!queue.TryTake(out next, idle))
                {
                    return until == null;
                }
                try
                {
                    next();
                }
                catch (Exception ex)
                {
                    if (Application.Current == null || !Application.Current.RaiseUnhandledException(ex))
                    {
                        throw;
                    }
                }
            }
            return true;
        }
    }
}

namespace System.Windows.Input
{
    public class GestureEventArgs : RoutedEventArgs
    {
    }
}

namespace System.Windows.Ink
{
    public class Stroke
    {
    }
}

namespace System.Windows.Media.Animation
{
    public class Storyboard
    {
    }
}

namespace System.Windows.Documents
{
    public class Run
    {
    }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
    }
}
