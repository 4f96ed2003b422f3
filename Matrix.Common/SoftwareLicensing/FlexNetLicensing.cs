// Stand-in for the FlexNet licence service that the suite's licensing goes through. The service is
// not part of the source and can't be had here, so this stand-in refuses every licence: none is
// valid and none activates. It computes the workstation ID from this machine and knows no USB
// licence and no migration code.
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;

namespace Matrix.Common.SoftwareLicensing
{
    public static class FlexNetLicensing
    {
        private const string ServiceNotAvailable = "The license service is not available on this workstation: the license file can't be validated or activated.";

        /// <summary>
        /// The workstation ID that a licence is issued for: a hash of the machine's name and network
        /// addresses, as 8 groups of 4 hex digits. Empty when it can't be computed.
        /// </summary>
        public static string UID
        {
            get
            {
                try
                {
                    var addresses = NetworkInterface.GetAllNetworkInterfaces()
                        .Where(adapter => adapter.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                        .Select(adapter => adapter.GetPhysicalAddress().ToString())
                        .Where(address => address.Length > 0)
                        .OrderBy(address => address, StringComparer.Ordinal);
                    using (var sha = SHA256.Create())
                    {
                        var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "|" + string.Join("|", addresses)));
                        return string.Join("-", Enumerable.Range(0, 8).Select(i => BitConverter.ToString(hash, i * 2, 2).Replace("-", string.Empty)));
                    }
                }
                catch (Exception ex)
                {
                    LoggerProvider.Current.Log(ex);
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// No licence service checks the system date here, so it is never found corrupted.
        /// </summary>
        public static bool IsSystemDateCorrupted => false;

        public static bool IsValidLicenseFile(string licenseFileName, ref string errorMessage)
        {
            errorMessage = ServiceNotAvailable;
            return false;
        }

        public static bool ActivateLicense(string licenseFileName, ref string errorMessage)
        {
            errorMessage = ServiceNotAvailable;
            return false;
        }

        /// <summary>
        /// The serial number of the USB key that a licence is bound to; 0, none, for every file.
        /// </summary>
        public static int GetUSBSerialNumber(string licenseFileName)
        {
            return 0;
        }

        /// <summary>
        /// There is no migration code: null matches no code that a user types.
        /// </summary>
        public static string GetMigrationCode(int usbSerialNumber)
        {
            return null;
        }
    }
}
