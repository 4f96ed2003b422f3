/*
 * Pairs a legacy node with its destination node and builds the composite text key that node
 * lookups are indexed by.
 */
using Matrix.Common;

namespace Matrix.ConfigurationTool
{
    internal sealed class NodeConversion : ImportConversion<DbNode>
    {
        public NodeConversion(DbNode legacy, DbNode @new) : base(legacy, @new)
        {
        }

        /// <summary>
        /// For example, network 2 and node N005 give "2|N005".
        /// </summary>
        public static string BuildKey(int network, string node) => $"{network}|{node}";
    }
}
