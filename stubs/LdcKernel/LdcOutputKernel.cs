// Stand-in: the kernel's output client (the class LdcOutputKernel holds it and its types), through
// which the program reaches the sign controllers (output appliances) on the network. These are
// devices: the stand-in reaches none. It records each call made (each message sent to a sign) in
// Sent, and Service raises, in order, the server and sign updates that were handed in through
// Deliver (a test does that). The enum numbers are this stand-in's own.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Matrix.Common.Interop
{
    public static class LdcOutputKernel
    {
        public sealed class OutputClient : IDisposable
        {
            private readonly ConcurrentQueue<Action> pending = new ConcurrentQueue<Action>();
            private readonly ConcurrentQueue<SentCommand> sent = new ConcurrentQueue<SentCommand>();

            public OutputClient()
            {
                Current = this;
            }

            /// <summary>
            /// The output client made last: where a test finds the one that the program made.
            /// </summary>
            public static OutputClient Current { get; private set; }

            /// <summary>
            /// The calls made so far, oldest first.
            /// </summary>
            public IEnumerable<SentCommand> Sent => sent;

            public event EventHandler<OutputClientEventDataServerUpdate> ServerUpdate;

            public event EventHandler<OutputClientEventDataSignUpdate> SignUpdate;

            public void Deliver(OutputClientEventDataServerUpdate update) => pending.Enqueue(() => ServerUpdate?.Invoke(this, update));

            public void Deliver(OutputClientEventDataSignUpdate update) => pending.Enqueue(() => SignUpdate?.Invoke(this, update));

            public void Start() => Record(nameof(Start));

            public void Stop() => Record(nameof(Stop));

            /// <summary>
            /// Raises the updates handed in since the last call.
            /// </summary>
            public void Service()
            {
                while (pending.TryDequeue(out var raise))
                    raise();
            }

            /// <summary>
            /// Adds the sign controller at the IP address as the server of the id.
            /// </summary>
            public void Connect(byte[] ipAddress, uint serverId) => Record(nameof(Connect), ipAddress, serverId);

            /// <summary>
            /// Shows the message on the sign of the server, overriding what it shows.
            /// </summary>
            public void Activate(uint serverId, string sign, string message) => Record(nameof(Activate), serverId, sign, message);

            /// <summary>
            /// Hands the sign back to its own messages.
            /// </summary>
            public void Release(uint serverId, string sign) => Record(nameof(Release), serverId, sign);

            public void Dispose() => Record(nameof(Dispose));

            private void Record(string name, params object[] arguments) => sent.Enqueue(new SentCommand(name, arguments));
        }

        public enum OutputClientEnumServerStatus
        {
            OC_SERVER_NOT_RESPONDING = 0,
            OC_SERVER_READY = 1
        }

        /// <summary>The state of a sign as its controller reports it.</summary>
        public struct OutputClientStructSignStatus
        {
            public bool Online;
            /// <summary>Whether a workstation overrides the sign's own messages.</summary>
            public bool WSOverride;
            public string MsgLn1;
            public string MsgLn2;
        }

        public sealed class OutputClientEventDataServerUpdate : EventArgs
        {
            public OutputClientEventDataServerUpdate(uint serverId, OutputClientEnumServerStatus status)
            {
                ServerID = serverId;
                Status = status;
            }

            public uint ServerID { get; }

            public OutputClientEnumServerStatus Status { get; }
        }

        public sealed class OutputClientEventDataSignUpdate : EventArgs
        {
            public OutputClientEventDataSignUpdate(uint serverId, string sign, OutputClientStructSignStatus status)
            {
                ServerID = serverId;
                Sign = sign;
                Status = status;
            }

            public uint ServerID { get; }

            public string Sign { get; }

            public OutputClientStructSignStatus Status { get; }
        }
    }
}
