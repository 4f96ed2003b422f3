// Stand-in: the kernel's conversion of raw bytes to the hex-ASCII text that the panel protocol
// carries, and back (two upper-case hex digits a byte).
using System;
using System.Linq;

namespace Matrix.Common
{
    public static class HasciiConvert
    {
        public static string ToString(byte[] bytes)
        {
            return BitConverter.ToString(bytes).Replace("-", string.Empty);
        }

        /// <summary>
        /// An odd last digit is dropped.
        /// </summary>
        public static byte[] ToByteArray(string text)
        {
            return Enumerable.Range(0, text.Length / 2).Select(i => Convert.ToByte(text.Substring(i * 2, 2), 16)).ToArray();
        }
    }
}
