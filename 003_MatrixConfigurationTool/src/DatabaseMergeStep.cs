/*
 * Base for the merge steps: it holds the source and destination databases, the file-system merger
 * and the progress reporter, set once in the constructor and read by derived steps through
 * protected read-only properties.
 */
using Matrix.Common;

namespace Matrix.ConfigurationTool
{
    internal abstract class DatabaseMergeStep
    {
        protected DatabaseMergeStep(IMatrixDB sourceDb, IMatrixDB destinationDb, SystemDirectoryMerger fileSystem, IProgressReporter progressReporter)
        {
            SourceDb = sourceDb;
            DestinationDb = destinationDb;
            FileSystem = fileSystem;
            ProgressReporter = progressReporter;
        }

        protected IMatrixDB SourceDb { get; }

        protected IMatrixDB DestinationDb { get; }

        protected SystemDirectoryMerger FileSystem { get; }

        protected IProgressReporter ProgressReporter { get; }
    }
}
