/*
 * Runs a small HTTP server from memory on localhost, so grabber tests can fetch listing and ad
 * pages over real HTTP. The constructor picks a port and starts listening. A background loop then
 * answers one request at a time from the page dictionary, and Dispose closes the listener, which
 * also ends that loop.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Solrevia.ApplicationBlocks.Tests
{
    /// <summary>
    /// Serves pages from memory on a free localhost port; an unknown path answers 404.
    /// The key of a page is its path and query without the leading slash.
    /// </summary>
    public sealed class PageServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, string> _pages;

        public string BaseUrl { get; private set; }

        public PageServer(Dictionary<string, string> pages)
        {
            this._pages = pages;
            // Binding port 0 lets the system choose a free port, and the probe is stopped at once
            // so HttpListener can take the same port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            this.BaseUrl = "http://127.0.0.1:" + port + "/";
            this._listener.Prefixes.Add(this.BaseUrl);
            this._listener.Start();
            Task.Run(this.Serve);
        }

        private async Task Serve()
        {
            while (this._listener.IsListening)
            {
                HttpListenerContext context;
                // Once Dispose has closed the listener, waiting for a context throws, and
                // returning here ends the loop.
                try { context = await this._listener.GetContextAsync(); }
                catch (Exception) { return; }
                string page;
                // A request for /list?start=1 is looked up under the key list?start=1.
                if (this._pages.TryGetValue(context.Request.Url.PathAndQuery.TrimStart('/'), out page))
                {
                    byte[] body = Encoding.UTF8.GetBytes(page);
                    context.Response.ContentType = "text/html; charset=utf-8";
                    context.Response.OutputStream.Write(body, 0, body.Length);
                }
                else
                {
                    context.Response.StatusCode = 404;
                }
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            this._listener.Close();
        }
    }
}
