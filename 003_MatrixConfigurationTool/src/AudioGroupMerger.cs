/*
 * Copies every audio group from the source database into the destination and rebuilds each group's
 * audio points so that they link to the destination's records. The network, node and device
 * conversions produced by earlier merge steps are used to find those records. For each source
 * group, a destination group is created with the same description, type and input, and an
 * AudioGroupConversion pairing the old and new groups is recorded. Each of the group's points is
 * then resolved by its LinkType. A point is dropped without notice when its linked source record
 * can't be read or has no conversion.
 */
using Matrix.Common;
using System.Collections.Generic;
using System.Linq;

namespace Matrix.ConfigurationTool
{
    internal sealed class AudioGroupMerger : DatabaseMergeStep
    {
        public AudioGroupMerger(
            IMatrixDB sourceDb
            , IMatrixDB destinationDb
            , SystemDirectoryMerger resourceManager
            , IProgressReporter progressReporter
            , IEnumerable<NetworkConversion> networkConversions
            , NodeConversionLookup nodeConversions
            , DeviceConversionLookup deviceConversions
            ) : base(sourceDb, destinationDb, resourceManager, progressReporter)
        {
            // Indexed by the legacy network number, because a point's network is matched by number
            // rather than by key. ToDictionary throws if two conversions share a legacy
            // NetworkNum.
            NetworkConversions = networkConversions.ToDictionary(x => x.Legacy.NetworkNum);
            NodeConversions = nodeConversions;
            DeviceConversions = deviceConversions;
        }

        private Dictionary<int, NetworkConversion> NetworkConversions { get; }
        private NodeConversionLookup NodeConversions { get; }
        private DeviceConversionLookup DeviceConversions { get; }

        public IEnumerable<AudioGroupConversion> Run()
        {
            System.Func<DbAudioGroup, string> getDescription = x => x.Description;

            var conversions = new List<AudioGroupConversion>();

            SourceDb.GetAudioGroupList()
                .ToList()
                .ForEachWithProgress(old =>
                    {
                        var @new = new DbAudioGroup();
                        // The new group is passed by ref, and the point loop below reads its
                        // AudioGroupKey from it as the parent of each new point.
                        DestinationDb.NewAudioGroup(
                            ref @new
                            , getDescription(old)
                            , old.Type
                            , old.Input
                        );

                        // The group is recorded before its points are processed, so it appears in
                        // the result even when none of its points convert.
                        conversions.Add(new AudioGroupConversion(old, @new));

                        var points = SourceDb.GetAudioPointList(old.AudioGroupKey).ToList();

                        foreach (var point in points)
                        {
                            var newPoint = new DbAudioPoint();

                            // Only link types 1, 2 and 3 are handled; a point with any other
                            // LinkType creates nothing in the destination.
                            switch (point.LinkType)
                            {
                                case 3:
                                {
                                    var panel = new DbNetwork();
                                    // LinkKey is a source-database key, so the network record is
                                    // loaded first and its NetworkNum is used to find the
                                    // conversion.
                                    if (!SourceDb.GetNetworkByKey(ref panel, point.LinkKey)) break;

                                    var conversion = NetworkConversions.GetValueOrDefault(panel.NetworkNum);
                                    if (conversion == null) break;

                                    var newPanel = conversion.New;

                                    // LinkType and ZoneNum are copied unchanged, and only the link
                                    // key is replaced with the converted network's destination
                                    // key.
                                    DestinationDb.NewAudioPoint(
                                        ref newPoint
                                        , @new.AudioGroupKey
                                        , point.LinkType
                                        , DestinationDb.GetNetworkKey(ref newPanel)
                                        , point.ZoneNum
                                    );
                                    break;
                                }
                                case 1:
                                {
                                    var node = new DbNode();
                                    if (!SourceDb.GetNodeByKey(ref node, point.LinkKey)) break;

                                    // Node conversions are matched on the pair of network number
                                    // and node address, not on the source key.
                                    var conversion = NodeConversions.GetValueOrDefault(node.NetworkNum, node.Address);
                                    if (conversion == null) break;

                                    var newNode = conversion.New;

                                    DestinationDb.NewAudioPoint(
                                        ref newPoint
                                        , @new.AudioGroupKey
                                        , point.LinkType
                                        , DestinationDb.GetNodeKey(ref newNode)
                                        , point.ZoneNum
                                    );

                                    break;
                                }
                                case 2:
                                {
                                    var device = new DbDevice();
                                    if (!SourceDb.GetDeviceByKey(ref device, point.LinkKey)) break;

                                    // The device lookup builds its key from the device's network
                                    // number, node address and point address.
                                    var conversion = DeviceConversions.GetValueOrDefault(device);
                                    if (conversion == null) break;

                                    var newDevice = conversion.New;

                                    DestinationDb.NewAudioPoint(
                                        ref newPoint
                                        , @new.AudioGroupKey
                                        , point.LinkType
                                        , DestinationDb.GetDeviceKey(ref newDevice)
                                        , point.ZoneNum
                                    );

                                    break;
                                }
                            }
                        }
                    }
                    , ProgressReporter
                );

            return conversions;
        }
    }

    internal sealed class AudioGroupConversion : ImportConversion<DbAudioGroup>
    {
        public AudioGroupConversion(DbAudioGroup legacy, DbAudioGroup @new) : base(legacy, @new)
        { }
    }
}
