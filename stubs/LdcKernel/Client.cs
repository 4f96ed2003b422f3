// Stand-in: the client of the native network kernel, the program's seam to the panel network. It
// connects to no panel: Service raises, in order, the messages and events that were handed in
// through Deliver (a test does that), and gateway connections are only accepted.
using System;
using System.Collections.Concurrent;
using Matrix.Common.Interop.LdcClientKernel;
using Matrix.Common.Interop.LdcSharedKernel;

namespace Matrix.Common
{
    public sealed class Client : IDisposable
    {
        private readonly ConcurrentQueue<Action> pending = new ConcurrentQueue<Action>();

        public event EventHandler<ClientEventDataRcv> Received;

        public event EventHandler<EvntPlStructEvent> EventUpdate;

        public event EventHandler<EvntPlStructEvent> EventDelete;

        /// <summary>
        /// Queues a received message for the next Service.
        /// </summary>
        public void Deliver(ClientEventDataRcv message)
        {
            pending.Enqueue(() => Received?.Invoke(this, message));
        }

        /// <summary>
        /// Queues an event update (or, with isDelete, an event delete) for the next Service.
        /// </summary>
        public void Deliver(EvntPlStructEvent panelEvent, bool isDelete = false)
        {
            pending.Enqueue(() => (isDelete ? EventDelete : EventUpdate)?.Invoke(this, panelEvent));
        }

        /// <summary>
        /// Raises what was delivered since the last call, on the calling thread, to the handlers
        /// attached at that moment.
        /// </summary>
        public void Service()
        {
            while (pending.TryDequeue(out var raise))
                raise();
        }

        public void AddGatewayConnection(byte[] ipAddress, AppType appType, int network, string name)
        {
        }

        public void DeleteGatewayConnection(byte[] ipAddress, AppType appType)
        {
        }

        /// <summary>
        /// Drops what was delivered and not yet serviced.
        /// </summary>
        public void Dispose()
        {
            while (pending.TryDequeue(out _))
            {
            }
        }
    }
}
