/*
 * Copies each control profile from the source database and re-creates its node list in the
 * destination. Every node is translated through the node conversions from an earlier merge step.
 * The result pairs each old profile with its new one.
 */
using Matrix.Common;
using System.Collections.Generic;
using System.Linq;

namespace Matrix.ConfigurationTool
{
    internal sealed class ControlProfileMerger : DatabaseMergeStep
    {
        public ControlProfileMerger(
            IMatrixDB sourceDb
            , IMatrixDB destinationDb
            , SystemDirectoryMerger resourceManager
            , IProgressReporter progressReporter
            , NodeConversionLookup nodeConversions
            ) : base(sourceDb, destinationDb, resourceManager, progressReporter)
        {
            NodeConversions = nodeConversions;
        }

        private NodeConversionLookup NodeConversions { get; }

        public IEnumerable<ControlProfileConversion> Run()
        {
            var conversions = new List<ControlProfileConversion>();

            System.Func<DbControlProfile, string> getDescription = x => x.Description;

            SourceDb.GetControlProfileList()
                .ToList()
                .ForEachWithProgress(old =>
                    {
                        var @new = new DbControlProfile();
                        // The profile is passed by ref so that its new ControlProfileKey can be
                        // used as the parent of the nodes created below.
                        DestinationDb.NewControlProfile(ref @new, getDescription(old));

                        var nodes = SourceDb.GetControlProfileNodeList(old.ControlProfileKey)
                            .ToList();

                        foreach (var node in nodes)
                        {
                            // Nodes are matched on network number and node address; a node with no
                            // conversion is left out of the new profile.
                            var conversion = NodeConversions.GetValueOrDefault(node.NetworkNum, node.NodeAddress);

                            if (conversion != null)
                            {
                                // The new node stores the converted network number and address,
                                // not database keys, so these values come from the
                                // destination-side record.
                                var network = conversion.New.NetworkNum;
                                var address = conversion.New.Address;

                                var newNode = new DbControlProfileNode();

                                DestinationDb.NewControlProfileNode(
                                    ref newNode
                                    , @new.ControlProfileKey
                                    , network
                                    , address
                                );
                            }
                        }

                        // Unlike the audio-group merge, the conversion is added after the nodes,
                        // but it is still added even when every node was dropped.
                        conversions.Add(new ControlProfileConversion(old, @new));
                    }
                    , ProgressReporter
                );

            return conversions;
        }
    }

    internal sealed class ControlProfileConversion : ImportConversion<DbControlProfile>
    {
        public ControlProfileConversion(DbControlProfile legacy, DbControlProfile @new) : base(legacy, @new)
        {
        }
    }
}
