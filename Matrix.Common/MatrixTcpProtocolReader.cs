using System;
using System.Text;
using Matrix.Common.Interop.LdcSharedKernel;

namespace Matrix.Common
{
    /// <summary>
    /// Reads a message of the suite's TCP protocol, its fields in the order they were written.
    /// Layout, little-endian: a header of four UInt32 (message code, sub code, action, user data),
    /// then the fields: a value is an Int32, a byte a Byte, a bit field a UInt32; a Unicode text is a
    /// UInt16 count of UTF-16 code units followed by the units; an array is a UInt16 count followed by
    /// its items; an application address is the four bytes of an IPv4 address, the application type as
    /// a byte, and the PC's identity as a text; a node's address is the node and the device as texts; an
    /// ASCII text of fixed length is its bytes alone. Reading past the end gives 0 or an empty text.
    /// </summary>
    public sealed class MatrixTcpProtocolReader
    {
        private const int HeaderSize = 16;
        private readonly byte[] data;
        private int position = HeaderSize;

        public MatrixTcpProtocolReader(byte[] data)
        {
            this.data = data ?? new byte[0];
            MsgCode = (ProtEnumMsgCode)Read(0, 4);
            Action = Read(8, 4);
        }

        public ProtEnumMsgCode MsgCode { get; }

        public UInt32 Action { get; }

        public Int32 GetValue()
        {
            var value = (Int32)Read(position, 4);
            position += 4;
            return value;
        }

        public Byte GetByteValue()
        {
            var value = (Byte)Read(position, 1);
            position += 1;
            return value;
        }

        public Int32 GetArrayLength()
        {
            var value = (Int32)Read(position, 2);
            position += 2;
            return value;
        }

        public String GetUnicode() => GetUnicode(Int32.MaxValue);

        public AppAddr GetApplicationAddress()
        {
            var ip = new[] { GetByteValue(), GetByteValue(), GetByteValue(), GetByteValue() };
            return new AppAddr { IP = ip, AppType = GetByteValue(), Id = GetUnicode() };
        }

        /// <summary>
        /// The next text, cut to at most maxLength characters (the whole text is consumed).
        /// </summary>
        public String GetUnicode(Int32 maxLength)
        {
            var count = (Int32)Read(position, 2);
            position += 2;
            count = Math.Max(0, Math.Min(count, (data.Length - position) / 2));
            var text = Encoding.Unicode.GetString(data, Math.Min(position, data.Length), count * 2);
            position += count * 2;
            return text.Length > maxLength ? text.Substring(0, maxLength) : text;
        }

        /// <summary>A node's address: the node and the device (empty for the node itself).</summary>
        public Tuple<String, String> GetAddress() => Tuple.Create(GetUnicode(), GetUnicode());

        /// <summary>
        /// The next length bytes as ASCII text, or with -1 all that remain (fewer where the message ends).
        /// </summary>
        public String GetAsciiFixedLength(Int32 length)
        {
            var start = Math.Min(position, data.Length);
            var count = length < 0 ? data.Length - start : Math.Min(length, data.Length - start);
            position = start + count;
            return Encoding.ASCII.GetString(data, start, count);
        }

        private UInt32 Read(Int32 offset, Int32 size)
        {
            UInt32 value = 0;
            if (offset + size <= data.Length)
            {
                for (var i = size - 1; i >= 0; i--)
                {
                    value = value << 8 | data[offset + i];
                }
            }
            return value;
        }
    }
}
