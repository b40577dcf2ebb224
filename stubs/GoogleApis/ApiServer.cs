// Stand-in for the Google web services that the app calls: a small HTTP server on 127.0.0.1, at a
// free port, that computes each reply from the query and the XML data in data/.
using System;
using System.Collections.Specialized;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace GoogleApis
{
    public sealed class ApiServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();

        public string BaseUrl { get; private set; }

        public static ApiServer Start()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            ApiServer server = new ApiServer { BaseUrl = "http://127.0.0.1:" + port + "/" };
            server.listener.Prefixes.Add(server.BaseUrl);
            server.listener.Start();
            new Thread(server.Serve) { IsBackground = true }.Start();
            return server;
        }

        void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(state => Answer(context));
            }
        }

        static void Answer(HttpListenerContext context)
        {
            XElement reply;
            try
            {
                reply = Reply(context.Request.Url.AbsolutePath, context.Request.QueryString);
            }
            catch (Exception)
            {
                // Any failure, such as a missing parameter, gets the root Response here, whereas
                // Google's XML services keep their own root, such as GeocodeResponse, around
                // INVALID_REQUEST.
                reply = new XElement("Response", new XElement("status", "INVALID_REQUEST"));
            }
            byte[] body = Encoding.UTF8.GetBytes(reply == null ? "Not found" : reply.ToString());
            context.Response.StatusCode = reply == null ? 404 : 200;
            context.Response.ContentType = "text/xml; charset=UTF-8";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        /// <summary>
        /// No key or sensor parameter is checked here, though Google's services deny requests that
        /// lack a required one.
        /// </summary>
        static XElement Reply(string path, NameValueCollection query)
        {
            switch (path)
            {
                case "/maps/api/geocode/xml":
                    return Geocoding.Answer(query);
                case "/maps/api/place/search/xml":
                    return Places.Search(query);
                case "/maps/api/place/details/xml":
                    return Places.Details(query);
                case "/ig/api":
                    return Weather.Answer(query);
            }
            return null;
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
