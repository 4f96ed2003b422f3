/*
 * Hands command-line arguments from one process to a running instance over .NET Remoting IPC. A
 * process given both an app name and a message handler hosts a server channel on a port named
 * after the app. It publishes a RemotingProxy under the fixed ChannelName. Send, called from
 * another process, registers a client channel, connects to that port and calls Deliver, which
 * passes the arguments to the handler. Dispose withdraws the published proxy and unregisters the
 * server channel.
 */
namespace Matrix.Workstation
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Remoting;
    using System.Runtime.Remoting.Channels;
    using System.Runtime.Remoting.Channels.Ipc;
    using System.Runtime.Remoting.Contexts;
    using System.Runtime.Serialization.Formatters;
    using System.Security.Principal;

    internal class MatrixProcessChannel : IDisposable
    {
        /// <summary>
        /// If either argument is null, no channel is created and Proxy and ServerChannel stay null,
        /// so Dispose does nothing.
        /// </summary>
        public MatrixProcessChannel(string appName = null, IMatrixProcessChannelMessageHandler messageHandler = null)
        {
            if (messageHandler != null && appName != null)
            {
                string currentUser;
                using (var identity = WindowsIdentity.GetCurrent())
                {
                    currentUser = identity.Name;
                }

                // authorizedGroup set to the current user's account name limits who may connect to
                // the pipe to that account.
                var properties = new Dictionary<string, string>
                {
                    { "name", appName },
                    { "portName", appName },
                    { "exclusiveAddressUse", "false" },
                    { "authorizedGroup", currentUser }
                };

                // TypeFilterLevel.Low limits which types incoming calls may deserialize; the
                // string array passed to Deliver is within that level.
                var formatterSinkProvider = new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Low };
                this.ServerChannel = new IpcServerChannel(properties, formatterSinkProvider);
                // The true argument requests a secured channel.
                ChannelServices.RegisterChannel(this.ServerChannel, true);
                this.Proxy = new RemotingProxy(messageHandler);
                // A single proxy instance is published, so every client call reaches the same
                // handler.
                RemotingServices.Marshal(this.Proxy, MatrixProcessChannel.ChannelName);
            }
        }

        private RemotingProxy Proxy { get; }

        private const string ChannelName = "MatrixProcessChannel";

        private IpcServerChannel ServerChannel { get; }

        public static void Send(string appName, string[] args)
        {
            var channel = new IpcClientChannel();
            ChannelServices.RegisterChannel(channel, true);

            try
            {
                var uri = string.Format("ipc://{0}/{1}", appName, ChannelName);
                var remotingProxy = (RemotingProxy)RemotingServices.Connect(typeof(RemotingProxy), uri);

                if (remotingProxy != null)
                {
                    remotingProxy.Deliver(args);
                }
            }
            finally
            {
                ChannelServices.UnregisterChannel(channel);
            }
        }

        /// <summary>
        /// Each step is skipped when the constructor created nothing.
        /// </summary>
        public void Dispose()
        {
            if (this.Proxy != null)
            {
                RemotingServices.Disconnect(this.Proxy);
            }

            if (this.ServerChannel != null)
            {
                ChannelServices.UnregisterChannel(this.ServerChannel);
            }
        }

        private sealed class RemotingProxy : MarshalByRefObject
        {
            public RemotingProxy(IMatrixProcessChannelMessageHandler messageHandler)
            {
                this.MessageHandler = messageHandler;
            }

            private IMatrixProcessChannelMessageHandler MessageHandler { get; }

            public void Deliver(string[] args)
            {
                this.MessageHandler.Receive(args);
            }

            /// <summary>
            /// A null lease gives the published proxy unlimited lifetime, so it is not released
            /// while idle and later Send calls still reach it.
            /// </summary>
            public override object InitializeLifetimeService()
            {
                return null;
            }
        }
    }
}
