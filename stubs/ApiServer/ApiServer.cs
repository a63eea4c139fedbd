// Plain stand-in of the game's web API server (loopback): the HTTP side. It listens on 127.0.0.1
// only, reads each request (url-encoded form or raw JSON body, bearer token) and writes the JSON reply
// that ApiStore gives. Given a store file, it reads the store from it at Start and writes it on each change.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;

namespace ApiServer
{
    /// <summary>
    /// The game's web API server, on loopback, its store kept in a file if one is given. Point
    /// APIManager's base URL at <see cref="BaseUrl"/> (the client appends "/" and the route itself).
    /// </summary>
    public sealed class ApiServer : IDisposable
    {
        private readonly object gate = new object();
        private readonly string storeFile;
        private ApiStore store;
        private HttpListener listener;
        private Thread thread;
        private int port;

        /// <param name="port">The loopback port to listen on; 0 picks a free one.</param>
        /// <param name="storeFile">The file the store is kept in (read at Start, written on each change); null keeps it in memory only.</param>
        public ApiServer(int port = 0, string storeFile = null)
        {
            if (port < 0 || port > 65535) throw new ArgumentOutOfRangeException(nameof(port));
            this.port = port;
            this.storeFile = storeFile;
        }

        /// <summary>The port listened on (known after Start when 0 was given).</summary>
        public int Port => port;

        /// <summary>
        /// What APIManager's base URL is set to. The client builds "{base}/{route}", so there is no
        /// trailing slash.
        /// </summary>
        public string BaseUrl => "http://127.0.0.1:" + port;

        public void Start()
        {
            lock (gate)
            {
                if (listener != null) return;
                store = ApiStore.Load(storeFile);
                bool pick = port == 0;
                for (int attempt = 0; ; attempt++)
                {
                    if (pick) port = FreeLoopbackPort();
                    var l = new HttpListener();
                    l.Prefixes.Add("http://127.0.0.1:" + port + "/");
                    try
                    {
                        l.Start();
                        listener = l;
                        break;
                    }
                    catch (HttpListenerException)
                    {
                        l.Close();
                        // Another process may take the picked port between the probe and Start.
                        if (!pick || attempt >= 4) throw;
                    }
                }
                thread = new Thread(Serve) { IsBackground = true, Name = "ApiServer " + port };
                thread.Start(listener);
            }
        }

        public void Dispose()
        {
            HttpListener l;
            Thread t;
            lock (gate)
            {
                l = listener;
                t = thread;
                listener = null;
                thread = null;
            }
            if (l == null) return;
            try { l.Stop(); } catch (Exception) { }
            try { l.Close(); } catch (Exception) { }
            t?.Join(2000);
        }

        private static int FreeLoopbackPort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int free = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return free;
        }

        private void Serve(object state)
        {
            var l = (HttpListener)state;
            while (true)
            {
                HttpListenerContext context;
                try { context = l.GetContext(); }
                catch (Exception) { return; } // stopped
                try { Handle(context); }
                catch (Exception e)
                {
                    try { Write(context.Response, ApiReply.Error(500, e.Message)); } catch (Exception) { }
                }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string body = string.Empty;
            if (request.HasEntityBody)
            {
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
            }

            string token = null;
            string authorization = request.Headers["Authorization"];
            if (!string.IsNullOrEmpty(authorization) && authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
                token = authorization.Substring("Bearer ".Length).Trim();

            string[] path = request.Url.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < path.Length; i++) path[i] = Uri.UnescapeDataString(path[i]);
            NameValueCollection query = HttpUtility.ParseQueryString(request.Url.Query);

            ApiReply reply;
            lock (gate)
            {
                string method = request.HttpMethod.ToUpperInvariant();
                reply = store.Handle(method, path, query, body, token);
                if (storeFile != null && method != "GET" && reply.Status < 400) store.Save(storeFile);
            }
            Write(context.Response, reply);
        }

        private static void Write(HttpListenerResponse response, ApiReply reply)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(reply.Body.ToString(Newtonsoft.Json.Formatting.None));
            response.StatusCode = reply.Status;
            response.ContentType = "application/json; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.OutputStream.Close();
        }
    }
}
