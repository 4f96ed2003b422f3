using System.Collections.Generic;
using System.Linq;
using Matrix.Common;

namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// Copies devices onto their converted nodes, reusing a destination device with the same
    /// network, node and point address instead of creating a duplicate.
    /// </summary>
    internal sealed class DeviceMerger : DatabaseMergeStep
    {
        public DeviceMerger(IMatrixDB sourceDb, IMatrixDB destinationDb, SystemDirectoryMerger fileSystem,
            IProgressReporter progressReporter, NodeConversionLookup nodeConversions, IEnumerable<ScreenConversion> screenConversions)
            : base(sourceDb, destinationDb, fileSystem, progressReporter)
        {
            NodeConversions = nodeConversions;
            ScreenConversions = screenConversions.ToDictionary(s => s.Legacy.ScreenKey);
        }

        private NodeConversionLookup NodeConversions { get; }

        private Dictionary<int, ScreenConversion> ScreenConversions { get; }

        public DeviceConversionLookup Run()
        {
            var conversions = new List<DeviceConversion>();

            SourceDb.GetDeviceList().ToList().ForEachWithProgress(old =>
            {
                // Devices whose node was not converted are skipped and get no conversion entry.
                var node = NodeConversions.GetValueOrDefault(old.NetworkNum, old.NodeAddress);
                if (node == null)
                {
                    return;
                }

                var @new = new DbDevice();
                if (!DestinationDb.GetDevice(ref @new, node.New.NetworkNum, node.New.Address, old.Address))
                {
                    DestinationDb.NewDevice(ref @new, node.New.NetworkNum, node.New.Address, old.Address, old.Description, old.DeviceType, GetAutoNavigate(old.AutoNavigate), old.PointAlias);
                }

                conversions.Add(new DeviceConversion(old, @new));
            }, ProgressReporter);

            return new DeviceConversionLookup(conversions);
        }

        /// <summary>
        /// A positive value is a screen key and follows its screen; the others are modes (-1 none,
        /// -2 parent, -3 device) and stay. A screen that was not converted gives -2.
        /// </summary>
        private int GetAutoNavigate(int autoNavigate)
        {
            return autoNavigate <= 0 ? autoNavigate : ScreenConversions.GetValueOrDefault(autoNavigate)?.New.ScreenKey ?? -2;
        }
    }
}
