/*
 * Brings the workstation config file to version 2 by removing the column at index 7 from the
 * orders and widths of both the acknowledged and new events grids, then stamping version 2 and
 * writing the file back.
 */
namespace Matrix.Workstation
{
    using System.Linq;

    using Matrix.Common;

    internal sealed class WorkstationConfigV2Upgrade
    {
        public WorkstationConfigV2Upgrade(IMatrixFileSystem fileSystem)
        {
            this.FileSystem = fileSystem;
        }

        private IMatrixFileSystem FileSystem { get; }

        public void Upgrade()
        {
            var configFile = new WsConfigFile(this.FileSystem.LiveData.WsConfigFile);
            var config = configFile.Read();
            if (config.Version >= 2) return;

            // A list needs more than seven entries for index 7 to exist, and shorter lists are
            // left untouched.
            if (7 < config.AcknowledgedEventsColumnOrders.Count)
            {
                var list = config.AcknowledgedEventsColumnOrders.ToList();
                // Order values above the removed column's value shift down by one so they stay
                // contiguous. For example, [8,0,1,2,3,4,5,6,7] has 6 at index 7, so 8 becomes 7
                // and 7 becomes 6, and the removal gives [7,0,1,2,3,4,5,6]. list[7] itself never
                // changes because it is not greater than itself.
                for (var i = 0; i < list.Count; ++i)
                {
                    if (list[7] < list[i])
                        list[i]--;
                }

                list.RemoveAt(7);
                config.AcknowledgedEventsColumnOrders = list;
            }

            if (7 < config.AcknowledgedEventsColumnWidths.Count)
            {
                var list = config.AcknowledgedEventsColumnWidths.ToList();
                list.RemoveAt(7);
                config.AcknowledgedEventsColumnWidths = list;
            }

            if (7 < config.NewEventsColumnOrders.Count)
            {
                var list = config.NewEventsColumnOrders.ToList();
                for (var i = 0; i < config.NewEventsColumnOrders.Count; ++i)
                {
                    if (list[7] < list[i])
                        list[i]--;
                }

                list.RemoveAt(7);
                config.NewEventsColumnOrders = list;
            }

            if (7 < config.NewEventsColumnWidths.Count)
            {
                var list = config.NewEventsColumnWidths.ToList();
                list.RemoveAt(7);
                config.NewEventsColumnWidths = list;
            }

            config.Version = 2;
            configFile.Write(config);
        }
    }
}
