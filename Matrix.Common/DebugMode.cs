// Stand-in for the advanced diagnostics mode of the kernel: support answers its challenge with the
// maker's response generator, which is not at hand, so no response is accepted and the mode is never
// on here (the check stays in force).
using System;
using System.Globalization;
using System.Security.Cryptography;

namespace Matrix.Common
{
    public sealed class DebugMode
    {
        public bool IsEnabled => false;

        /// <summary>
        /// A new eight-digit challenge.
        /// </summary>
        public string GenerateChallenge()
        {
            var bytes = new byte[4];
            using (var random = RandomNumberGenerator.Create())
                random.GetBytes(bytes);
            return (BitConverter.ToUInt32(bytes, 0) % 100000000).ToString("D8", CultureInfo.InvariantCulture);
        }

        public bool EnterDebugMode(string response)
        {
            return false;
        }

        public void ExitDebugMode()
        {
        }
    }
}
