using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Web;

namespace Matrix.Common
{
    /// <summary>
    /// Serves the files of a folder over HTTP on every address of this PC; a folder's request gives
    /// its index.html, a missing file 404.
    /// </summary>
    public sealed class WebServer
    {
        /// <summary>
        /// On Windows, HttpListener on a wildcard prefix at port 80 needs a URL reservation or
        /// administrator rights. Without one, or with the port already taken, Start throws
        /// HttpListenerException.
        /// </summary>
        public const int Port = 80;

        public WebServer(string directory)
        {
            // Root ends in exactly one separator, so the StartsWith check in Serve cannot accept a
            // sibling folder: for root C:\web, C:\web2\a.html fails against C:\web\.
            Root = Path.GetFullPath(directory).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
        }

        private string Root { get; }

        private HttpListener Listener { get; set; }

        public void Start()
        {
            // The thread keeps its own reference, so it still runs against the listener it started
            // with after Stop clears Listener.
            var listener = Listener = new HttpListener();
            listener.Prefixes.Add($"http://+:{Port}/");
            listener.Start();
            // One request is served at a time. As a background thread, it does not keep the
            // process running.
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        Serve(listener.GetContext());
                    }
                    catch (Exception e)
                    {
                        // Stop ends the wait for a request with an exception.
                        if (listener.IsListening)
                            LoggerProvider.Current.Log(e);
                    }
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            Listener?.Close();
            Listener = null;
        }

        private void Serve(HttpListenerContext context)
        {
            // Disposing the response sends it, so the early 404 return still reaches the client.
            using (var response = context.Response)
            {
                // The leading slash is trimmed so that Path.Combine does not treat the request
                // path as rooted and drop Root. GetFullPath resolves . and .. after unescaping, so
                // a path like /../x lands outside Root and is refused below.
                var path = Path.GetFullPath(Path.Combine(Root, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/')));
                if (Directory.Exists(path))
                    path = Path.Combine(path, "index.html");
                // Windows paths ignore case, so this prefix check does too.
                if (!path.StartsWith(Root, StringComparison.OrdinalIgnoreCase) || !File.Exists(path))
                {
                    response.StatusCode = (int)HttpStatusCode.NotFound;
                    return;
                }

                // The whole file is read into memory before it is sent.
                var data = File.ReadAllBytes(path);
                response.ContentType = MimeMapping.GetMimeMapping(path);
                response.ContentLength64 = data.Length;
                response.OutputStream.Write(data, 0, data.Length);
            }
        }
    }
}
