// Stand-in: a protocol message that the native client kernel received from a network
// (LdcClientKernel).
using System;

namespace Matrix.Common.Interop.LdcClientKernel
{
    public sealed class ClientEventDataRcv : EventArgs
    {
        public ClientEventDataRcv(uint net, byte[] data)
        {
            Net = net;
            Data = data;
        }

        /// <summary>
        /// The network the message came from.
        /// </summary>
        public uint Net { get; }

        /// <summary>
        /// The message, as MatrixTcpProtocolReader reads it.
        /// </summary>
        public byte[] Data { get; }
    }
}
