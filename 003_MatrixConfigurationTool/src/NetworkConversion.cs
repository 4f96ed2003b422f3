using Matrix.Common;

namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// The conversion from a legacy network to a new network
    /// </summary>
    /// <remarks>
    /// <para>This is used to keep track of ids that were changed when they were moved from 4.x to 5.x.</para>
    /// </remarks>
    internal sealed class NetworkConversion : ImportConversion<DbNetwork>
    {
        /// <summary>
        /// Pairs a legacy network with its destination network so that nodes and audio groups can
        /// map old network numbers to new ones.
        /// </summary>
        public NetworkConversion(DbNetwork legacy, DbNetwork @new) : base(legacy, @new)
        {
        }

    }
}
