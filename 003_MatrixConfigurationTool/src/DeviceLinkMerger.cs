using System.Linq;
using Matrix.Common;

namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// A <see cref="DatabaseMergeStep"/> that imports device links from the source database to the destination database.
    /// </summary>
    /// <seealso cref="DatabaseMergeStep" />
    internal sealed class DeviceLinkMerger : DatabaseMergeStep
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceLinkMerger"/> class.
        /// </summary>
        /// <param name="sourceDb">The source database.</param>
        /// <param name="destinationDb">The destination database.</param>
        /// <param name="fileSystem">The file system.</param>
        /// <param name="progressReporter">A progress reporter</param>
        /// <param name="deviceConversions">The devices being imported and their new network mappings.</param>
        public DeviceLinkMerger(IMatrixDB sourceDb, IMatrixDB destinationDb, SystemDirectoryMerger fileSystem, IProgressReporter progressReporter, DeviceConversionLookup deviceConversions)
            : base(sourceDb, destinationDb, fileSystem, progressReporter)
        {
            DeviceConversions = deviceConversions;
        }

        /// <summary>
        /// Gets the device conversions.
        /// </summary>
        private DeviceConversionLookup DeviceConversions { get; }

        /// <summary>
        /// Copies the links of the converted devices with their files; a link that the new device
        /// already has for the same status class and type is skipped.
        /// </summary>
        public void Run()
        {
            var destination = DestinationDb.GetDeviceLinkList()
                .ToList()
                .Select(x => BuildKey(x.NetworkNum, x.NodeAddress, x.PointAddress, (int)x.Type, x.StatusClassNum))
                .ToHashSet(System.StringComparer.Ordinal);

            SourceDb.GetDeviceLinkList().ToList().ForEachWithProgress(old =>
            {
                // Links of devices with no conversion are dropped.
                var conversion = DeviceConversions.GetValueOrDefault(old.NetworkNum, old.NodeAddress, old.PointAddress);
                if (conversion == null)
                {
                    return;
                }

                var device = conversion.New;
                if (!destination.Add(BuildKey(device.NetworkNum, device.NodeAddress, device.Address, (int)old.Type, old.StatusClassNum)))
                {
                    return;
                }

                // Each link type has its own folder.
                var file = FileSystem.CopyFileUnique(old.FileName, old.Type);
                var @new = new DbDeviceLink();
                DestinationDb.NewDeviceLink(ref @new, device.NetworkNum, device.NodeAddress, device.Address, old.StatusClassNum, old.Type, file, old.PlayOnAlarm);
            }, ProgressReporter);
        }

        /// <summary>
        /// Builds a key from the parameters.
        /// </summary>
        /// <param name="network">The network.</param>
        /// <param name="node">The node.</param>
        /// <param name="point">The point.</param>
        /// <param name="type">The type.</param>
        /// <param name="statusClass">The status class.</param>
        /// <returns>The key</returns>
        private static string BuildKey(int network, string node, string point, int type, int statusClass)
        {
            // Status class sits before point in the key, unlike the parameter order; the
            // separators keep values such as node "1" and point "23" apart from node "12" and
            // point "3".
            return $"{network}|{node}|{statusClass}|{point}|{type}";
        }
    }
}
