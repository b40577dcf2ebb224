using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using GoogleApis;
using WindowsPhone;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TravelMate.Tests
{
    /// <summary>
    /// Starts the app on the stand-in phone with the given location setting and GPS position,
    /// and captures what the phone writes.
    /// </summary>
    public abstract class PhoneTest : IDisposable
    {
        static readonly ApiServer Server = ApiServer.Start();
        readonly TextWriter console = Console.Out;
        readonly CultureInfo culture = CultureInfo.CurrentCulture;
        HttpListener service;
        protected readonly StringWriter Output = new StringWriter();
        protected Phone Phone;

        static PhoneTest()
        {
            PhoneNetwork.PointAt(Server.BaseUrl);
        }

        protected PhoneTest()
        {
            Console.SetOut(Output);
        }

        protected Phone Start(bool? enableLocation, string location = null)
        {
            Dispatcher.Run(TimeSpan.FromMilliseconds(50));
            Environment.SetEnvironmentVariable("PHONE_LOCATION", location);
            IsolatedStorageSettings.ApplicationSettings.Remove("EnableLocation");
            if (enableLocation != null)
            {
                IsolatedStorageSettings.ApplicationSettings["EnableLocation"] = enableLocation.Value;
            }
            Phone = Phone.Start();
            return Phone;
        }

        protected T Get<T>(string name)
        {
            return (T)Phone.Page.FindName(name);
        }

        /// <summary>
        /// Does the action as the phone's user and runs the app until the condition holds.
        /// </summary>
        protected void Do(string action, Func<bool> until = null)
        {
            Phone.Do(action);
            Assert.True(Phone.Run(until ?? (() => true)), "timed out after: " + action);
        }

        /// <summary>
        /// From the GPS position in Seattle, picks the range and does the search action; gives the
        /// places listed, or none when the wait overlay stays with a message.
        /// </summary>
        protected List<Place> Search(int range, params string[] actions)
        {
            Start(true, "47.6097,-122.3331");
            Assert.True(Phone.Run(() => (Phone.App.MyLocation ?? "") != ""));
            Do("pick lpRang " + range);
            foreach (string action in actions)
            {
                Do(action, () => Phone.Page is SearchResult ? Get<Canvas>("canvasWait").Visibility == Visibility.Collapsed || Get<TextBlock>("tbWait").Text.StartsWith("No record") : true);
            }
            return (Get<ListBox>("PlaceListbox").ItemsSource as List<Place>) ?? new List<Place>();
        }

        /// <summary>
        /// Makes the phone, until the test ends, one whose culture writes decimals with a comma.
        /// </summary>
        protected void CommaDecimalPhone()
        {
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        }

        /// <summary>
        /// Points the phone's network, until the test ends, at a service that answers every
        /// request with this status and body.
        /// </summary>
        protected void ServiceAnswers(int status, string body)
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            HttpListener listener = service = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext context = listener.GetContext();
                        byte[] bytes = Encoding.UTF8.GetBytes(body);
                        context.Response.StatusCode = status;
                        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        context.Response.Close();
                    }
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true }.Start();
            PhoneNetwork.PointAt(url);
        }

        public void Dispose()
        {
            Console.SetOut(console);
            CultureInfo.CurrentCulture = culture;
            if (service != null)
            {
                service.Close();
                PhoneNetwork.PointAt(Server.BaseUrl);
            }
        }
    }
}
