/*
 * A test HTTP server that serves mapped byte bodies from a background accept loop. The constructor
 * picks a free port with a throwaway TcpListener, starts the HttpListener, and starts a thread
 * that hands each incoming request to a thread-pool worker. Answer looks up the mapped entry, then
 * applies the login check, the 404 fallback and any byte range, and Write streams the body in
 * chunks, throttling and counting bytes. Map can run while requests are served because the table
 * is locked. Dispose closes the listener, which makes the waiting GetContext throw and ends the
 * loop.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SelneLix.Tests
{
    /// <summary>
    /// A small HTTP server for tests, on 127.0.0.1 at a free port.
    /// <code>
    /// using (var server = new TestServer())                 // or new TestServer("user", "secret"): HTTP Basic login
    /// {
    ///     server.Map("/v.mp4", 200, "video/mp4", bytes);   // path -> status, content type, body
    ///     server.Map("/page", "text/html", "&lt;html&gt;..."); // 200, UTF-8 text
    ///     server.BytesPerSecond = 50000;                   // optional throttle, 0 = unlimited, may change any time
    ///     string url = server.Url("/v.mp4");               // "http://127.0.0.1:port/v.mp4"
    /// }
    /// </code>
    /// Unmapped paths answer 404. With a login, a request without the right Basic credentials answers 401.
    /// HEAD answers the headers only; "Range: bytes=from-[to]" answers 206 with that part (416 past the end).
    /// BytesSent counts the body bytes written, e.g. to see that a resumed download asked only for the rest.
    /// </summary>
    public sealed class TestServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        /// <summary>
        /// Keyed by a path with exactly one leading slash, matching Request.Url.AbsolutePath; the
        /// value holds status, content type and body.
        /// </summary>
        private readonly Dictionary<string, Tuple<int, string, byte[]>> _map = new Dictionary<string, Tuple<int, string, byte[]>>();
        /// <summary>
        /// The exact Authorization header a request must send; null means no login is needed.
        /// </summary>
        private readonly string _authorization;
        /// <summary>
        /// Several pool threads add to this at once, so it is only touched through Interlocked.
        /// </summary>
        private long _bytesSent;

        public TestServer(string user = null, string password = null)
        {
            if (user != null)
            {
                // A null password is concatenated as empty text, giving "user:".
                _authorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password));
            }
            // Port 0 lets the OS choose a free port, and the probe is stopped so the HttpListener
            // can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = "http://127.0.0.1:" + port + "/";
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public string BaseUrl { get; private set; }

        public int BytesPerSecond { get; set; }

        public long BytesSent
        {
            get { return Interlocked.Read(ref _bytesSent); }
        }

        public string Url(string path)
        {
            return BaseUrl + path.TrimStart('/');
        }

        public void Map(string path, int status, string contentType, byte[] body)
        {
            lock (_map)
            {
                // "v.mp4" and "/v.mp4" give the same key, and mapping a path again replaces its
                // entry.
                _map["/" + path.TrimStart('/')] = Tuple.Create(status, contentType, body);
            }
        }

        public void Map(string path, string contentType, string text)
        {
            Map(path, 200, contentType + "; charset=utf-8", Encoding.UTF8.GetBytes(text));
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return; // closed
                }
                // Each request gets its own worker, so a slow throttled download does not hold up
                // other requests.
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            try
            {
                Tuple<int, string, byte[]> entry;
                lock (_map)
                {
                    _map.TryGetValue(context.Request.Url.AbsolutePath, out entry);
                }
                // This runs after the lookup, so a failed login answers 401 even for a mapped
                // path.
                if (_authorization != null && context.Request.Headers["Authorization"] != _authorization)
                {
                    response.AddHeader("WWW-Authenticate", "Basic realm=\"test\"");
                    entry = Tuple.Create(401, "text/plain", Encoding.UTF8.GetBytes("Login required"));
                }
                if (entry == null)
                {
                    entry = Tuple.Create(404, "text/plain", Encoding.UTF8.GetBytes("Not found"));
                }
                byte[] body = entry.Item3;
                // By default the whole body is sent; for an empty body, to is -1 and the length is
                // 0.
                long from = 0, to = body.Length - 1;
                response.StatusCode = entry.Item1;
                response.ContentType = entry.Item2;
                response.AddHeader("Accept-Ranges", "bytes");
                string range = context.Request.Headers["Range"];
                // Only 200 entries honour Range, so 401 and 404 answers are always sent whole.
                if (entry.Item1 == 200 && range != null && range.StartsWith("bytes="))
                {
                    string[] parts = range.Substring(6).Split('-');
                    // For a 1000-byte body, "bytes=100-" leaves parts[1] empty, so the answer is
                    // 206 "bytes 100-999/1000" with 900 bytes, while "bytes=1000-" gives from > to
                    // and answers 416.
                    from = long.Parse(parts[0]);
                    if (parts[1].Length > 0)
                    {
                        to = Math.Min(to, long.Parse(parts[1]));
                    }
                    if (from > to)
                    {
                        response.StatusCode = 416;
                        response.AddHeader("Content-Range", "bytes */" + body.Length);
                        response.Close();
                        return;
                    }
                    response.StatusCode = 206;
                    response.AddHeader("Content-Range", "bytes " + from + "-" + to + "/" + body.Length);
                }
                // HEAD still gets the Content-Length of the range it would receive.
                response.ContentLength64 = to - from + 1;
                if (context.Request.HttpMethod != "HEAD")
                {
                    Write(response, body, from, to + 1);
                }
                response.Close();
            }
            catch (Exception)
            {
                // Exceptions are caught here, including a malformed Range header that long.Parse
                // rejects.
                response.Abort(); // the client went away
            }
        }

        private void Write(HttpListenerResponse response, byte[] body, long from, long end)
        {
            while (from < end)
            {
                // The throttle is read again for each chunk, so changing it takes effect partway
                // through a download.
                int limit = BytesPerSecond;
                // A tenth of a second's worth at a time when throttled.
                int count = (int)Math.Min(end - from, limit > 0 ? Math.Max(1, limit / 10) : 65536);
                response.OutputStream.Write(body, (int)from, count);
                from += count;
                // The count is added only after Write returns, so a chunk whose write fails is not
                // counted.
                Interlocked.Add(ref _bytesSent, count);
                if (limit > 0)
                {
                    Thread.Sleep(100);
                }
            }
        }
    }
}
