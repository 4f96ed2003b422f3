using System.Globalization;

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
    }
}
