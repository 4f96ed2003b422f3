using System;
using static Matrix.Common.Interop.LdcOutputKernel;

namespace Matrix.Common
{
    /// <summary>
    /// The program's link to the sign controllers through the kernel's output client: it connects
    /// to each controller, sends override and release commands, and relays the controllers'
    /// server and sign updates, which Service raises on the calling thread.
    /// </summary>
    public sealed class SignTransport : IDisposable
    {
        private readonly OutputClient client = new OutputClient();

        public event EventHandler<OutputClientEventDataServerUpdate> ServerUpdate;

        public event EventHandler<OutputClientEventDataSignUpdate> SignUpdate;

        public void Start()
        {
            client.ServerUpdate += OnServerUpdate;
            client.SignUpdate += OnSignUpdate;
            client.Start();
        }

        public void Stop()
        {
            client.Stop();
            client.ServerUpdate -= OnServerUpdate;
            client.SignUpdate -= OnSignUpdate;
        }

        public void Service() => client.Service();

        /// <summary>
        /// The server id names the controller in every later command and update.
        /// </summary>
        public void Connect(byte[] ipAddress, uint serverId) => client.Connect(ipAddress, serverId);

        public void Activate(uint serverId, string sign, string message) => client.Activate(serverId, sign, message);

        public void Release(uint serverId, string sign) => client.Release(serverId, sign);

        public void Dispose() => client.Dispose();

        private void OnServerUpdate(object sender, OutputClientEventDataServerUpdate e) => ServerUpdate?.Invoke(this, e);

        private void OnSignUpdate(object sender, OutputClientEventDataSignUpdate e) => SignUpdate?.Invoke(this, e);
    }
}
