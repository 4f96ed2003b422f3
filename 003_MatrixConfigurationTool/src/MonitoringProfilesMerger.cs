using Matrix.Common;

namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// Merge step for monitoring profiles; it keeps the node conversions so profile assignments can
    /// be remapped from legacy nodes to new ones.
    /// </summary>
    internal sealed class MonitoringProfilesMerger : DatabaseMergeStep
    {
        public MonitoringProfilesMerger(IMatrixDB sourceDb, IMatrixDB destinationDb, SystemDirectoryMerger fileSystem,
            IProgressReporter progressReporter, NodeConversionLookup nodeConversions)
            : base(sourceDb, destinationDb, fileSystem, progressReporter)
        {
            NodeConversions = nodeConversions;
        }

        private NodeConversionLookup NodeConversions { get; }
    }
}
