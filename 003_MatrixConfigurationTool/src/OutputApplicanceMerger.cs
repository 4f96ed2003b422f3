using Matrix.Common;
using System.Linq;

namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// A <see cref="DatabaseMergeStep"/> for the digital output appliance table that migrates records into the destination database.
    /// </summary>
    internal sealed class OutputApplicanceMerger : DatabaseMergeStep
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OutputApplicanceMerger"/> class.
        /// </summary>
        /// <param name="sourceDb">The source databse.</param>
        /// <param name="destinationDb">The destination db.</param>
        /// <param name="fileSystem">The file system.</param>
        /// <param name="progressReporter">A progress reporter</param>
        public OutputApplicanceMerger(IMatrixDB sourceDb, IMatrixDB destinationDb, SystemDirectoryMerger fileSystem, IProgressReporter progressReporter)
            : base(sourceDb, destinationDb, fileSystem, progressReporter)
        {
        }

        /// <summary>
        /// Runs the OutputApplicanceMerger.
        /// </summary>
        public void Run()
        {
            // Put the current destination into the dictionary to ensure no new records conflict
            var destination = DestinationDb
                .GetOutputApplianceList()
                .ToList()
                .ToDictionary(x => BuildKey(x));

            // Seeded with the destination descriptions so the names it hands out avoid them; 40 is
            // passed as a limit alongside the description.
            var getNewDescription = destination.Values.GetUniqueNameFunction(x => x.Description, 40);

            // A source appliance matching the address and type of a destination one is skipped
            // rather than duplicated.
            var inputs = SourceDb
                .GetOutputApplianceList()
                .ToList()
                .Where(x => !destination.ContainsKey(BuildKey(x)))
                .ToList();

            // One variable is reused for every new row, since the ref argument is filled in by
            // each call.
            var new_DbOutputAppliance = default(DbOutputAppliance);
            inputs.ForEachWithProgress(
                old =>
                {
                    // Create the new output appliance
                    DestinationDb.NewOutputAppliance(
                        ref new_DbOutputAppliance,
                        getNewDescription(old),
                        old.IPAddress,
                        old.AType);
                },
                ProgressReporter);
        }

        /// <summary>
        /// Builds the key.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>A key</returns>
        private static string BuildKey(DbOutputAppliance item)
        {
            // Identity of an appliance is its address plus type; the description is not part of
            // it, so a renamed appliance still counts as present.
            return $"{item.IPAddress}|{item.AType}";
        }
    }
}
