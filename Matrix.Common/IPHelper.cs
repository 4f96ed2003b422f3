using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace Matrix.Common
{
    public static class IPHelper
    {
        /// <summary>
        /// The first IPv4 address of this PC, or the loopback address when it has none.
        /// </summary>
        public static byte[] LocalHostIP => (Dns.GetHostAddresses(Dns.GetHostName()).FirstOrDefault(address => address.AddressFamily == AddressFamily.InterNetwork) ?? IPAddress.Loopback).GetAddressBytes();

        public static string LocalHostName => Dns.GetHostName();

        /// <summary>
        /// Whether the address is a loopback address or one of this PC's own.
        /// </summary>
        public static bool IsIPLocal(IPAddress address)
        {
            return address != null && (IPAddress.IsLoopback(address) || Dns.GetHostAddresses(Dns.GetHostName()).Contains(address));
        }

        public static bool IsIPLocal(byte[] address) => address != null && IsIPLocal(new IPAddress(address));

        /// <summary>
        /// The address of a dotted text ("10.0.0.5"), or null when it is none.
        /// </summary>
        public static IPAddress ToIPAddress(this string value)
        {
            return IPAddress.TryParse(value, out var address) ? address : null;
        }

        /// <summary>
        /// The bytes of a dotted IPv4 text of four parts ("10.0.0.5"), or null when it is none.
        /// </summary>
        public static byte[] ValidateToByteArray(string value)
        {
            return value.Split('.').Length == 4 && IPAddress.TryParse(value, out var address) && address.AddressFamily == AddressFamily.InterNetwork
                ? address.GetAddressBytes()
                : null;
        }

        /// <summary>
        /// The bytes of a dotted text ("10.0.0.5"); none when it is no address.
        /// </summary>
        public static byte[] ToByteArray(this string value)
        {
            return value.ToIPAddress()?.GetAddressBytes() ?? new byte[0];
        }

        /// <summary>
        /// The first IPv4 address that the host name resolves to, or null when it resolves to none.
        /// </summary>
        public static IPAddress GetIPByHost(string hostName)
        {
            try
            {
                return Dns.GetHostAddresses(hostName).FirstOrDefault(address => address.AddressFamily == AddressFamily.InterNetwork);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The address in dotted form, e.g. "10.0.0.5".
        /// </summary>
        public static string ToString(byte[] address)
        {
            return new IPAddress(address).ToString();
        }

        /// <summary>
        /// The address in dotted form, or an empty text when there is none.
        /// </summary>
        public static string ToIPAddressString(this byte[] address) => address == null ? string.Empty : ToString(address);
    }
}
