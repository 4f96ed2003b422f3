using System.Collections.Generic;
using System.Linq;
using Matrix.Common;

namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// Reads what a device shows in a status class: its linked files and the image of its icon.
    /// </summary>
    internal sealed class DeviceDatabase
    {
        public DeviceDatabase(IMatrixDB matrixDb)
        {
            MatrixDb = matrixDb;
        }

        private IMatrixDB MatrixDb { get; }

        public IEnumerable<DbDeviceLink> GetDeviceLinks(DbDevice device, int statusClassNum)
        {
            return MatrixDb.GetDeviceLinkList().ToList().Where(l => l.NetworkNum == device.NetworkNum && l.NodeAddress == device.NodeAddress
                && l.PointAddress == device.Address && l.StatusClassNum == statusClassNum);
        }

        /// <summary>
        /// The image that the device's first icon shows in the status class, or null when there is none.
        /// </summary>
        public string GetIconFileName(DbDevice device, int statusClassNum)
        {
            var iconKey = MatrixDb.GetDeviceIconListByDevice(device.NetworkNum, device.NodeAddress, device.Address).ToList().Select(i => (int?)i.IconKey).FirstOrDefault();
            return iconKey.HasValue
                ? MatrixDb.GetIconImageList(iconKey.Value).ToList().FirstOrNull(i => i.StatusClassNum == statusClassNum)?.FileName
                : null;
        }
    }
}
