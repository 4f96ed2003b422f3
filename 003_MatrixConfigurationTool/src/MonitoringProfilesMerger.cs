/*
 * Copies every monitoring profile from the source database into the destination and rewrites each
 * profile's node assignments through a node conversion lookup, which must exist before this step
 * is constructed. Each profile is recreated from its description alone. Its assignments are then
 * re-created against the new profile key and the converted network number and address. The
 * returned list pairs each source profile with its copy for later steps.
 */
using System.Collections.Generic;
using System.Linq;
using Matrix.Common;

namespace Matrix.ConfigurationTool
{
    internal sealed class MonitoringProfilesMerger : DatabaseMergeStep
    {
        public MonitoringProfilesMerger(IMatrixDB sourceDb, IMatrixDB destinationDb, SystemDirectoryMerger fileSystem,
            IProgressReporter progressReporter, NodeConversionLookup nodeConversions)
            : base(sourceDb, destinationDb, fileSystem, progressReporter)
        {
            NodeConversions = nodeConversions;
        }

        private NodeConversionLookup NodeConversions { get; }

        /// <summary>
        /// Adds every source profile, then assigns it the converted nodes; assignments of nodes
        /// with no conversion are dropped.
        /// </summary>
        public IEnumerable<MonitoringProfileConversion> Run()
        {
            var conversions = new List<MonitoringProfileConversion>();

            SourceDb.GetMonitoringProfileList().ToList().ForEachWithProgress(old =>
            {
                var @new = new DbMonitoringProfile();
                // NewMonitoringProfile fills @new by ref, and the assignments below read the new
                // MonitoringProfileKey from it.
                DestinationDb.NewMonitoringProfile(ref @new, old.Description);

                foreach (var assignment in SourceDb.GetMonitoringProfileAssignmentList(old.MonitoringProfileKey).ToList())
                {
                    // The lookup returns null for a node that was never converted, for example a
                    // node on a network with no network conversion, because NodeMerger leaves such
                    // nodes out.
                    var conversion = NodeConversions.GetValueOrDefault(assignment.NetworkNum, assignment.NodeAddress);
                    if (conversion == null)
                    {
                        // Only this assignment is skipped; the profile itself and its other
                        // assignments are still copied.
                        continue;
                    }

                    var newAssignment = new DbMonitoringProfileAssignment();
                    // The assignment status is kept, while the network number and address come
                    // from the converted destination node.
                    DestinationDb.NewMonitoringProfileAssignment(ref newAssignment, @new.MonitoringProfileKey, assignment.Status, conversion.New.NetworkNum, conversion.New.Address);
                }

                // The profile is recorded even when none of its assignments survived the
                // conversion.
                conversions.Add(new MonitoringProfileConversion(old, @new));
            }, ProgressReporter);

            return conversions;
        }
    }
}
