using System.Linq;
using Matrix.Common;

namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// Merges DVC inputs from the legacy database to the 5.1 DB
    /// </summary>
    internal sealed class DvcInputsMerger : DatabaseMergeStep
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DvcInputsMerger" /> class.
        /// </summary>
        /// <param name="sourceDb"></param>
        /// <param name="destinationDb"></param>
        /// <param name="fileSystem"></param>
        /// <param name="progressReporter"></param>
        public DvcInputsMerger(IMatrixDB sourceDb, IMatrixDB destinationDb, SystemDirectoryMerger fileSystem,
            IProgressReporter progressReporter) : base(sourceDb, destinationDb, fileSystem, progressReporter)
        {
        }

        /// <summary>
        /// Imports the DVC Inputs from the legacy db into MX5.1 db
        /// </summary>
        public void Run()
        {
            // Inputs are matched by input value only; a source input whose value already exists is
            // skipped, whatever its other fields.
            var destinationInputs = DestinationDb.GetDvcInputList()
                .ToList()
                .Select(x => x.Input)
                .ToHashSet();

            var source = SourceDb.GetDvcInputList()
                .ToList()
                .Where(x => !destinationInputs.Contains(x.Input))
                .ToList();

            // One record is reused for every insert and passed by ref to each NewDvcInput call.
            var inputs = new DbDvcInput();

            source.ForEachWithProgress(old => DestinationDb.NewDvcInput(ref inputs,
                old.Description, old.Input, old.Priority, old.InputType), ProgressReporter);
        }
    }
}
