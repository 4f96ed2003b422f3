using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Matrix.Common
{
    /// <summary>
    /// The advanced diagnostics mode of the system: entered with the response to a challenge, it
    /// stays on for a day unless exited. Its state is a file in the live data folder, so every
    /// workstation of the system sees it.
    /// </summary>
    public sealed class DebugMode
    {
        private static readonly TimeSpan Duration = TimeSpan.FromDays(1);

        private string challenge;

        private static string FileName => Path.Combine(MatrixApplication.RootDataPath, "DebugMode.dat");

        /// <summary>
        /// True while the mode is on and has not yet expired.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                try
                {
                    return File.Exists(FileName)
                        && DateTime.TryParse(File.ReadAllText(FileName), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var until)
                        && until > DateTime.UtcNow;
                }
                catch (IOException)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// A new eight-digit challenge; only the latest one can be answered.
        /// </summary>
        public string GenerateChallenge()
        {
            var bytes = new byte[4];
            using (var random = RandomNumberGenerator.Create())
                random.GetBytes(bytes);
            return challenge = (BitConverter.ToUInt32(bytes, 0) % 100000000).ToString("D8", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Turns the mode on when the response answers the latest challenge.
        /// </summary>
        public bool EnterDebugMode(string response)
        {
            if (challenge == null || !string.Equals(response?.Trim(), GetResponse(challenge), StringComparison.OrdinalIgnoreCase))
                return false;
            Directory.CreateDirectory(MatrixApplication.RootDataPath);
            File.WriteAllText(FileName, DateTime.UtcNow.Add(Duration).ToString("o", CultureInfo.InvariantCulture));
            challenge = null;
            return true;
        }

        public void ExitDebugMode()
        {
            if (File.Exists(FileName))
                File.Delete(FileName);
        }

        /// <summary>
        /// The response that support gives for a challenge: the first eight hex digits of its SHA-256
        /// under the suite's key (the maker's own response generator is not at hand).
        /// </summary>
        internal static string GetResponse(string challenge)
        {
            using (var sha = SHA256.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes("Matrix.Common.DebugMode:" + challenge));
                return BitConverter.ToString(hash, 0, 4).Replace("-", "");
            }
        }
    }
}
