using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Matrix.Common.Interop.LdcSharedKernel;

namespace Matrix.Common
{
    /// <summary>
    /// Writes a message of the suite's TCP protocol in the layout that MatrixTcpProtocolReader reads:
    /// a header of four UInt32, little-endian (message code, sub code, action, user data), then the
    /// fields in order (see MatrixTcpProtocolReader for their forms).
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

        /// <summary>
        /// The message written so far, which Client.Send takes.
        /// </summary>
        public byte[] Handle
        {
            get
            {
                writer.Flush();
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Set when no client took the message: the kernel frees a message it takes and the writer one
        /// that none took. The message is managed memory here, so Dispose frees it either way.
        /// </summary>
        public bool NeedsDisposed { get; set; }

        public void AppendByte(int value) => writer.Write((Byte)value);

        public void AppendBitField(int value) => writer.Write((UInt32)value);

        public void AppendUnicode(string value)
        {
            value = value ?? string.Empty;
            writer.Write((UInt16)value.Length);
            writer.Write(Encoding.Unicode.GetBytes(value));
        }

        /// <summary>
        /// The IPv4 address's four bytes, the application type as a byte, then the PC's identity.
        /// </summary>
        public void AppendApplicationAddress(int appType, byte[] ipAddress, string id)
        {
            writer.Write(ipAddress, 0, 4);
            AppendByte(appType);
            AppendUnicode(id);
        }

        /// <summary>
        /// A node's address: the node, then the device (empty for the node itself), as texts.
        /// </summary>
        public void AppendAddress(string node, string device)
        {
            AppendUnicode(node);
            AppendUnicode(device);
        }

        /// <summary>
        /// The text's ASCII bytes with no count: the reader is told the length.
        /// </summary>
        public void AppendAsciiFixedLength(string value) => writer.Write(Encoding.ASCII.GetBytes(value ?? string.Empty));

        /// <summary>
        /// The count of the items as a UInt16, then each item as append writes it.
        /// </summary>
        public void AppendArray<T>(IEnumerable<T> items, Action<MatrixTcpProtocolWriter, T> append)
        {
            var list = items.ToList();
            writer.Write((UInt16)list.Count);
            list.ForEach(item => append(this, item));
        }

        public void Dispose() => writer.Dispose();
    }
}
