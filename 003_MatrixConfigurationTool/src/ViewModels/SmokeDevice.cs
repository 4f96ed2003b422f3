/*
 * Combines a device's floor and floor area, taken from its schematic placement, with its address,
 * description and type from the device record, so that it can be drawn on a building schematic.
 */
using Matrix.Common;

namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    /// A smoke-control device (fan, damper or operation) placed on a building schematic.
    /// </summary>
    internal sealed class SmokeDevice
    {
        public SmokeDevice(DbSmokeControlDevice smokeControlDevice, DbDevice device, IMatrixFileSystem fileSystem)
        {
            // The device id comes from the placement, not from the device record.
            DeviceId = smokeControlDevice.DeviceID;
            FloorId = smokeControlDevice.FloorID;
            FloorAreaId = smokeControlDevice.FloorAreaID;
            Address = device.Address;
            Description = device.Description;
            DeviceType = device.DeviceType;
        }

        public int DeviceId { get; }

        public int FloorId { get; }

        public int FloorAreaId { get; }

        public string Address { get; }

        public string Description { get; }

        public int DeviceType { get; }
    }
}
