using System;
using System.IO;
using Matrix.Common.Interop.LdcSharedKernel;

namespace Matrix.Common
{
    /// <summary>
    /// Writes a message of the suite's TCP protocol in the layout that MatrixTcpProtocolReader reads:
    /// a header of four UInt32, little-endian (message code, sub code, action, user data), then the
    /// fields in order.
    /// </summary>
    public sealed class MatrixTcpProtocolWriter : IDisposable
    {
        private readonly MemoryStream stream = new MemoryStream();
        private readonly BinaryWriter writer;

        public MatrixTcpProtocolWriter(ProtEnumMsgCode msgCode, int subCode, int action, int userData)
        {
            writer = new BinaryWriter(stream);
            writer.Write((UInt32)msgCode);
            writer.Write((UInt32)subCode);
            writer.Write((UInt32)action);
            writer.Write((UInt32)userData);
        }

        public void Dispose() => writer.Dispose();
    }
}
