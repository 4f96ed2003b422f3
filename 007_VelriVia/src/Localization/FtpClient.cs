using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;

namespace Localization
{
    /// <summary>
    /// Manages communication with the server.
    /// </summary>
    internal sealed partial class FtpClient : VelriVia.IComm, IBinaryMessenger, IDisposable
    {
        /// <summary>
        /// Gets or sets the proxy credentials.
        /// </summary>
        /// <value>
        /// Proxy credentials.
        /// </value>
        public System.Net.ICredentials ProxyCredentials
        {
            get
            {
                return proxyCredentials;
            }

            set
            {
                CheckNotBusy();

                // Assigning non-null credentials also turns on proxyUseDefaultCredentials.
                // Assigning null leaves that flag as it was.
                if (value != null)
                {
                    proxyUseDefaultCredentials = true;
                }

                proxyCredentials = value;
            }
        }

        /// <summary>
        /// Gets or sets the path to an X.509 certificate file.
        /// </summary>
        public string ClientCertificatePath
        {
            get
            {
                return clientCertificatePath;
            }

            set
            {
                CheckNotBusy();
                clientCertificatePath = value;
            }
        }

        /// <summary>
        /// Gets or sets the client certificates.
        /// </summary>
        /// <value>
        /// A collection of client certificates.
        /// </value>
        /// <remarks>
        /// This property should not be used simultaneously with the ClientCertificatePath or ClientCertificateName properties
        /// </remarks>
        public System.Security.Cryptography.X509Certificates.X509Certificate2Collection ClientCertificates
        {
            get
            {
                return clientCertificates;
            }

            set
            {
                CheckNotBusy();
                clientCertificates = value;
            }
        }

        /// <summary>
        /// Gets or sets the name of an X.509 client certificate.
        /// </summary>
        public string ClientCertificateName
        {
            get
            {
                return clientCertificateName;
            }

            set
            {
                CheckNotBusy();
                clientCertificateName = value;
            }
        }

        /// <summary>
        /// Gets or sets additional HTTP headers.
        /// </summary>
        /// <value>
        /// Additional HTTP headers for future connections.
        /// </value>
        /// <remarks>
        /// This feature enables user to add any arbitrary HTTP header
        /// </remarks>
        public Dictionary<string, string> AdditionalHttpHeaders
        {
            get
            {
                return additionalHttpHeaders;
            }

            set
            {
                // Unlike the other setters, this one does not call CheckNotBusy, so the headers
                // can be replaced while a request is running.
                additionalHttpHeaders = value;
            }
        }

        /// <summary>
        /// Gets or sets the number of times the connection will be retried.
        /// </summary>
        /// <value>
        /// The number of times the connection will be retried.
        /// </value>
        public uint MaxRedirect
        {
            get
            {
                return bufferSizeA;
            }

            set
            {
                CheckNotBusy();
                bufferSizeA = value;
            }
        }

        /// <summary>
        /// Gets or sets the connection timeout in seconds (0 for infinite).
        /// </summary>
        /// <value>
        /// The connection timeout in seconds, or null for no timeout.
        /// </value>
        public uint? ConnectTimeout
        {
            get
            {
                return connectTimeout;
            }

            set
            {
                CheckNotBusy();
                connectTimeout = value;
            }
        }

        /// <summary>
        /// Gets or sets the receive timeout in seconds (0 for infinite).
        /// </summary>
        /// <value>
        /// The receive timeout in seconds, or null for no timeout.
        /// </value>
        public uint? WriteTimeout
        {
            get
            {
                // This property reads and writes the same field as ReadTimeout, so setting either
                // one changes both.
                return readTimeout;
            }

            set
            {
                CheckNotBusy();
                readTimeout = value;
            }
        }

        /// <summary>
        /// Gets or sets the read timeout in seconds (0 for infinite).
        /// </summary>
        /// <value>
        /// The read timeout in seconds, or null for no timeout.
        /// </value>
        public uint? ReadTimeout
        {
            get
            {
                return readTimeout;
            }

            set
            {
                CheckNotBusy();
                readTimeout = value;
            }
        }

        /// <summary>
        /// Gets or sets the approximate bandwidth limitation in bytes per second (0 == no limitation).
        /// </summary>
        public long MaxTransferRate
        {
            get
            {
                return contentLengthA;
            }

            set
            {
                CheckNotBusy();
                contentLengthA = value;
            }
        }

        /// <summary>
        /// Gets the path to an appropriate folder for temporary files.
        /// </summary>
        /// <returns>
        /// The temporary files location.
        /// </returns>
        public static string LocalStoragePath
        {
            get
            {
                string dir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                int index = dir.LastIndexOf(Path.DirectorySeparatorChar);
                // The last path segment of the Personal folder is dropped, so the storage folder
                // is placed beside it. If the separator index is at or below the threshold, the
                // whole path is kept.
                dir = dir.Substring(0, index <= ConstantTable.GetInt32(728) ? dir.Length : index);
                dir = Path.Combine(dir, StringRes.kJupiterFolderName);
                // If that folder does not exist, the system temp path is used instead, so the
                // property always returns a directory path.
                return Directory.Exists(dir) ? dir : Path.GetTempPath();
            }
        }

        /// <summary>
        /// Sends a binary message to the license server using the send-receive protocol (blocks until done).
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="response">The response.</param>
        public void SendBinaryMessage(byte[] request, out byte[] response)
        {
            // The HTTP status code is discarded by this overload.
            int dummy;
            ExecuteRequest(request, out response, out dummy, false);
        }

        /// <summary>
        /// Sends a binary message to the license server using the send-receive protocol (blocks until done).
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="response">The response.</param>
        /// <param name="serverCode">The HTTP response code.</param>
        public void SendBinaryMessageAsync(byte[] request, out byte[] response, out int serverCode)
        {
            // This method blocks just like SendBinaryMessage. The only difference is that it also
            // returns the status code.
            ExecuteRequest(request, out response, out serverCode, false);
        }

        /// <summary>
        /// Sends a message to the license server.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="response">The response.</param>
        /// <param name="serverCode">The server code.</param>
        /// <param name="isGet">if set to <c>true</c> [is get].</param>
        private void ExecuteRequest(byte[] request, out byte[] response, out int serverCode, bool isGet)
        {
            // Overlapping calls are refused rather than queued. TryEnter fails immediately if
            // another request holds the lock, and the busy flag lets the property setters reject
            // changes while a request is running.
            if (Monitor.TryEnter(syncLock))
            {
                try
                {
                    busy = true;
                    if (!isGet)
                    {
                        // An empty or null body is rejected for non-GET requests. GET requests may
                        // carry no body.
                        if (request == null || request.Length == 0)
                        {
                            throw new CommunicationException(StringRes.kErrorProtocolRequestEmpty);
                        }
                    }

                    SendPreProcess(HeaderValueElvavelProtocol.BinaryRequest);
                    // When a client certificate is configured, the request goes over a manually
                    // created connection instead of HttpWebRequest.
                    if (IsClientCertSpecified())
                    {
                        SendWithParsedUri(request, out response, out serverCode, isGet);
                    }
                    else
                    {
                        SendSynchronously(request, out response, out serverCode, isGet);
                    }
                }
                finally
                {
                    // busy is cleared before the lock is released, so the next caller never sees a
                    // stale busy state.
                    busy = false;
                    Monitor.Exit(syncLock);
                }
            }
            else
            {
                throw new InvalidOperationException(StringRes.kErrorProtocolManagerBusy);
            }
        }

        /// <summary>
        /// Posts the no cert.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="response">The response.</param>
        /// <param name="serverCode">The server code.</param>
        /// <param name="isGet">if set to <c>true</c> [is get].</param>
        /// <exception cref="elvavelCommunication.CommunicationException">Unable to create an HTTP connection to '{0}'</exception>
        private void SendSynchronously(byte[] request, out byte[] response, out int serverCode, bool isGet)
        {
            response = null;
            serverCode = -1;
            uint redirections = 0;

            HttpWebRequest webRequest = CreateNewWebRequest() as HttpWebRequest;
            if (webRequest == null)
            {
                throw new elvavelCommunication.CommunicationException(String.Format(StringRes.kErrorProtocolCantCreateHttpConnection, this.requestUri));
            }

            using (RequestContext post = new RequestContext(this, request, webRequest))
            {
                try
                {
                    post.IsGetRequest = isGet;
                    StartRequest(post);

                    // Any failure recorded by StartRequest is retried on a fresh HttpWebRequest.
                    // The retry count is bounded by post.maxRedirect; once it is exceeded, the
                    // last exception is wrapped as a timeout exception.
                    while (post.exception != null)
                    {
                        ++redirections;

                        if (redirections <= post.maxRedirect)
                        {
                            // The previous response is closed before the context is reset. The
                            // exception, request and response fields are all cleared, so each
                            // attempt starts from a clean state.
                            CloseResponse(post.webResponse);
                            post.exception = null;
                            post.newWebRequest = CreateNewWebRequest() as HttpWebRequest;
                            post.webResponse = null;
                            StartRequest(post);
                        }
                        else
                        {
                            throw new CommunicationTimeoutException(StringRes.kErrorProtocolTooMuchRedirections, post.exception);
                        }
                    }

                    // A response is returned only when no exception remains after the retry loop.
                    response = (post.exception == null ? post.response : null);

                    if (post.exception != null)
                    {
                        if (post.exception is WebException)
                        {
                            throw TranslateWebException(post, (WebException)post.exception);
                        }

                        throw new CommunicationException(StringRes.kErrorProtocolCommunicationError, post.exception);
                    }

                    serverCode = post.serverResponse;
                }
                catch (Exception exception)
                {
                    // Exceptions already translated inside the try block are rethrown as they are,
                    // so they are not wrapped twice.
                    if (exception is CommunicationException)
                    {
                        throw;
                    }
                    throw new CommunicationException(StringRes.kErrorProtocolCheckInternetConnection, exception);
                }
            }
        }

        /// <summary>
        /// Starts the HTTP request and waits until it has completed.
        /// </summary>
        /// <param name="post">The request context.</param>
        private void StartRequest(RequestContext post)
        {
            try
            {
                post.newWebRequest.Method = httpMethod;
                HttpWebRequest webRequest = post.newWebRequest;
                // Any protocol version other than 1.0 is sent as HTTP 1.1.
                webRequest.ProtocolVersion = protocolVersion == HttpVersion.Version10 ? protocolVersion : HttpVersion.Version11;
                post.newWebRequest.UserAgent = userAgent;
                // ContentLength is set only for methods other than the one named by this resource.
                // That method uses BeginGetResponse directly and never writes a body.
                if (post.newWebRequest.Method != ResourceKeyMap.GetString(51273))
                {
                    post.newWebRequest.ContentLength = post.request.Length;
                }

                if (post.request != null)
                {
                    // The default content type is applied only when the caller has not supplied
                    // that header in AdditionalHttpHeaders, so a caller's value takes precedence.
                    if (!additionalHttpHeaders.ContainsKey(ResourceKeyMap.GetString(51280)))
                    {
                        post.newWebRequest.ContentType = ResourceKeyMap.GetString(51305);
                    }
                }

                AddHttpHeaders(post.newWebRequest, additionalHttpHeaders);
                // The event is reset before each attempt, so a Set left over from an earlier
                // attempt cannot release the wait early.
                post.Event.Reset();
                IAsyncResult asyncResult;
                if (post.newWebRequest.Method != ResourceKeyMap.GetString(51273))
                {
                    asyncResult = post.newWebRequest.BeginGetRequestStream(new AsyncCallback(OnRequestStreamReady), post);
                }
                else
                {
                    asyncResult = post.newWebRequest.BeginGetResponse(new AsyncCallback(OnResponseReceived), post);
                }

                WatchTimeout(post, asyncResult);
                // This blocks the calling thread until a callback sets the event. Every path in
                // OnRequestStreamReady and OnResponseReceived, including the catch blocks, must
                // call Set or this wait never returns.
                post.Event.WaitOne();
            }
            catch (Exception exception)
            {
                // A failure before or during the wait is stored instead of thrown, so the caller's
                // retry loop handles it like a callback failure.
                post.exception = exception;
            }
        }

        /// <summary>
        /// Asynchronous request stream callBack.
        /// </summary>
        /// <param name="result">The result.</param>
        private static void OnRequestStreamReady(IAsyncResult result)
        {
            RequestContext post = null;
            try
            {
                post = (RequestContext)result.AsyncState;
                HttpWebRequest webRequest = post.newWebRequest;
                using (Stream stream = webRequest.EndGetRequestStream(result))
                {
                    stream.Write(post.request, 0, post.request.Length);
                }
                IAsyncResult responseResult = webRequest.BeginGetResponse(new AsyncCallback(OnResponseReceived), post);
                // The request body is fully written before the response is requested. The response
                // callback then sets the event, not this method.
                WatchResponseTimeout(post, responseResult);
            }
            catch (Exception ex)
            {
                // post is null only if the cast of AsyncState failed. In that case nothing can be
                // signalled.
                if (post != null)
                {
                    post.exception = ex;
                    post.Event.Set();
                }
            }
        }

        /// <summary>
        /// Asynchronous web response callBack.
        /// </summary>
        /// <param name="result">The result.</param>
        private static void OnResponseReceived(IAsyncResult result)
        {
            RequestContext post = null;
            try
            {
                post = (RequestContext)result.AsyncState;
                HttpWebRequest webRequest = post.newWebRequest;
                WebResponse webResponse = post.newWebRequest.EndGetResponse(result);
                if (!(webResponse is HttpWebResponse))
                {
                    throw new CommunicationException(ResourceLookup.GetString(ResourceKeyMap.GetString(51354)));
                }

                post.webResponse = (HttpWebResponse)webResponse;
                HttpStatusCode statusCode = post.webResponse.StatusCode;
                post.serverResponse = (int)statusCode;
                post.isProtocolResponse = (webRequest.Headers[ResourceKeyMap.GetString(51409)] == null ? 1 : 0) == ConstantTable.GetInt32(772);
                string details = post.webResponse.Headers[ResourceKeyMap.GetString(51420)];
                UpdateFromResponse(post.owner, (int)statusCode, post.webResponse);
                // Only a protocol response with the specific status from ConstantTable takes this
                // path; a false return from HandleProtocolStatus turns the reply into a
                // CommunicationException that carries the status, its description and any detail
                // header.
                if (post.isProtocolResponse && (int)statusCode == ConstantTable.GetInt32(776))
                {
                    if (!HandleProtocolStatus(post))
                    {
                        throw new CommunicationException(string.Format(ResourceLookup.GetString(ResourceKeyMap.GetString(51447)), statusCode, post.webResponse.StatusDescription, details == null ? string.Empty : ResourceKeyMap.GetString(51514) + details));
                    }
                }
                else
                {
                    if (post.isProtocolResponse && details == null)
                    {
                        throw new CommunicationException(string.Format(ResourceLookup.GetString(ResourceKeyMap.GetString(51447)), statusCode, post.webResponse.StatusDescription, details == null ? string.Empty : ResourceKeyMap.GetString(51514) + details));
                    }

                    if (!post.isProtocolResponse)
                    {
                        // A non-protocol response must carry the expected success status. A GET
                        // request also accepts one more status, and anything else raises
                        // CommunicationHttpException with the status code.
                        if ((int)statusCode != ConstantTable.GetInt32(780) && (!post.IsGetRequest || (int)statusCode != ConstantTable.GetInt32(784)))
                        {
                            throw new CommunicationHttpException(post.serverResponse, string.Format(ResourceLookup.GetString(ResourceKeyMap.GetString(51549)), post.serverResponse, post.webResponse.StatusDescription));
                        }
                    }
                    else if ((int)statusCode != ConstantTable.GetInt32(788))
                    {
                        throw new CommunicationHttpException(post.serverResponse, string.Format(ResourceLookup.GetString(ResourceKeyMap.GetString(51549)), post.serverResponse, post.webResponse.StatusDescription));
                    }
                }

                using (Stream responseStream = post.webResponse.GetResponseStream())
                {
                    if (responseStream.CanTimeout)
                    {
                        if (post.owner.readTimeout.HasValue)
                        {
                            // A configured read timeout of 0 means infinite; otherwise the value
                            // is seconds converted to milliseconds, so 30 becomes 30000. With no
                            // value set, the stream keeps its own default.
                            responseStream.ReadTimeout = post.owner.readTimeout.Value == 0u ? Timeout.Infinite : (int)post.owner.readTimeout.Value * 1000;
                        }
                    }

                    using (BinaryReader reader = new BinaryReader(responseStream))
                    {
                        MemoryStream buffer = new MemoryStream(ConstantTable.GetInt32(800));
                        using (BinaryWriter writer = new BinaryWriter(buffer))
                        {
                            try
                            {
                                // The body is copied one byte at a time until the end of the
                                // stream. EndOfStreamException is the normal exit and is where the
                                // buffer is captured.
                                while (true)
                                {
                                    byte value = reader.ReadByte();
                                    writer.Write(value);
                                }
                            }
                            catch (EndOfStreamException)
                            {
                                writer.Flush();
                                post.response = buffer.ToArray();
                            }
                        }

                        ReleaseBuffer(buffer);
                    }
                }

                // The waiting thread is released only after post.response has been filled in.
                post.Event.Set();
            }
            catch (Exception ex)
            {
                if (post != null)
                {
                    post.exception = ex;
                    post.Event.Set();
                }
            }
        }

        /// <summary>
        /// Posts the specified request.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="response">The response.</param>
        /// <param name="serverCode">The server code.</param>
        /// <param name="isGet">if set to <c>true</c> [is get].</param>
        private void SendWithParsedUri(byte[] request, out byte[] response, out int serverCode, bool isGet)
        {
            string hostName;
            string strUri;
            int port;
            bool bSSLFlag;

            uint redirections = 0;
            response = null;
            serverCode = -1;
            this.SplitURL(out hostName, out strUri, out port, out bSSLFlag);

            try
            {
                using (RequestContext post = new RequestContext(this, request, CreateConnection(hostName, port)))
                {
                    post.IsGetRequest = isGet;
                    SendOverConnection(post, hostName, port, strUri, bSSLFlag);
                    // The URL is split again on each retry and a new connection is opened after
                    // the old one is closed. Retries are bounded by post.maxRedirect, just as in
                    // SendSynchronously.
                    while (post.exception != null)
                    {
                        ++redirections;

                        if (redirections <= post.maxRedirect)
                        {
                            post.exception = null;
                            CloseConnection(post.connection);
                            this.SplitURL(out hostName, out strUri, out port, out bSSLFlag);
                            post.connection = CreateConnection(hostName, port);
                            SendOverConnection(post, hostName, port, strUri, bSSLFlag);
                        }
                        else
                        {
                            throw new CommunicationTimeoutException(StringRes.kErrorProtocolTooMuchRedirections, post.exception);
                        }
                    }

                    if (post.exception != null)
                    {
                        throw new CommunicationException(StringRes.kErrorProtocolCommunicationError, post.exception);
                    }

                    // On this path an empty or missing response counts as a failure, even when no
                    // exception was recorded.
                    if (post.response == null || post.response.Length == 0)
                    {
                        throw new CommunicationException(string.Format(StringRes.kErrorProtocolCommunicationErrorNoResponse, hostName));
                    }

                    response = post.response;
                    serverCode = post.serverResponse;
                }
            }
            catch (Exception exception)
            {
                // CommunicationException subtypes pass through unchanged; any other exception is
                // wrapped as a connectivity error.
                if (exception is CommunicationException)
                {
                    throw;
                }
                else
                {
                    throw new CommunicationException(StringRes.kErrorProtocolCheckInternetConnection, exception);
                }
            }
        }
    }
}
