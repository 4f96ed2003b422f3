/*
 * Wraps the shared TapPagerServer: a once-per-second poll calls Service, Configure attaches the
 * result handler and applies the dialing settings, Send hands numbered messages to the server, and
 * page results are logged. Each server call is made under a lock on the server object, so polling,
 * configuring, sending and disposal do not overlap.
 */
using System;
using System.Globalization;
using Matrix.Common;
using Matrix.Common.Interop.LdcTap;

namespace Matrix.Workstation.TextPaging
{
    /// <summary> A transport. </summary>
    /// <seealso cref="T:Matrix.Workstation.TextPaging.ITransport"/>
    /// <seealso cref="T:System.IDisposable"/>
    internal sealed class Transport : ITransport, IDisposable
    {
        /// <summary> The next message identifier. </summary>
        private static ulong NextMessageId { get; set; } = 1;

        /// <summary> Initializes a new instance of the <see cref="Transport" /> class. </summary>
        /// <param name="logger"> The logger. </param>
        /// <param name="server"> The server. </param>
        public Transport(ILogger logger, TapPagerServer server)
        {
            Logger = logger;
            Server = server;

            PollingTask = TaskHelpers.Poll(
                () =>
                {
                    lock (Server)
                    {
                        Server.Service();
                    }
                },
                1000);
        }

        private ILogger Logger { get; }

        private TapPagerServer Server { get; }

        private IDisposable PollingTask { get; }

        /// <inheritdoc />
        public void Configure(IConfiguration configuration)
        {
            lock (Server)
            {
                // Detaching first keeps repeated Configure calls from attaching the handler twice;
                // when paging is disabled or the server is shut down, it stays detached.
                Server.PageResult -= OnPageResult;

                if (configuration.IsEnabled && !Server.IsShutdown)
                {
                    Server.PageResult += OnPageResult;

                    TapDriverResult result = Server.Configure(
                        configuration.DialingDelay,
                        configuration.RetryCount,
                        configuration.RetryDelay,
                        configuration.TimeOut,
                        configuration.MaxPerCall);

                    // On failure the handler is removed again, so no results are logged for a
                    // server that was just shut down.
                    if (result != TapDriverResult.NO_ERROR)
                    {
                        Server.Shutdown();
                        Server.PageResult -= OnPageResult;

                        Logger.Log(result.ToDisplayString());
                    }
                }
            }
        }

        /// <inheritdoc />
        public void Send(string phoneNumber, string pin, string message)
        {
            // Takes the current value and advances the static counter, so ids continue across
            // Transport instances; the first message gets "1".
            string messageId = NextMessageId++.ToString(CultureInfo.CurrentCulture);

            lock (Server)
            {
                Server.Send(messageId, phoneNumber, pin, message);
            }
        }

        /// <inheritdoc />
        public void Dispose()
        {
            lock (Server)
            {
                // Stops the poll and detaches the handler but leaves the server running, since the
                // module keeps it in the persistence store.
                PollingTask?.Dispose();
                Server.PageResult -= OnPageResult;
            }
        }

        private void OnPageResult(object sender, TapPagerServerResultEventArgs e)
        {
            string description = e.Result.ToDisplayString();

            // Prefixes the message id when one is given, for example "7: " followed by the result
            // text.
            if (!string.IsNullOrWhiteSpace(e.MessageId))
            {
                description = e.MessageId + ": " + description;
            }

            Logger.Log(description);
        }
    }
}
