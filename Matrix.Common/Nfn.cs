using System.Globalization;
using System.Text.RegularExpressions;

namespace Matrix.Common
{
    /// <summary>
    /// The addresses of the panel network (NFN).
    /// </summary>
    public static class Nfn
    {
        /// <summary>
        /// The address of node number <paramref name="node"/>: "N" and at least three digits, so 7
        /// gives "N007".
        /// </summary>
        public static string GetNodeAddress(int node)
        {
            return "N" + node.ToString("000", CultureInfo.InvariantCulture);
        }

        /// <summary>A node: "N" and its number, as N007.</summary>
        public static bool IsNode(string address) => address != null && Regex.IsMatch(address, @"^N\d+$");

        /// <summary>A software zone of a panel: "Z" and its number, as Z12.</summary>
        public static bool IsZone(string address) => address != null && Regex.IsMatch(address, @"^Z\d+$");

        /// <summary>A logic zone of a panel: "LZ" and its number, as LZ3.</summary>
        public static bool IsLogicZone(string address) => address != null && Regex.IsMatch(address, @"^LZ\d+$");

        /// <summary>A module on a loop: "L", the loop, "M" and the module, as L1M2.</summary>
        public static bool IsModule(string address) => address != null && Regex.IsMatch(address, @"^L\d+M\d+$");
    }
}
