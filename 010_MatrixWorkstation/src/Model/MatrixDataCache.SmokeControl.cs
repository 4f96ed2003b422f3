/*
 * Adds the system's smoke-control settings, schematics and icons to the cache. The mode and
 * timeout are read from MatrixData on each access. The buildings, floor mappings, layouts, zones
 * and widget configurations are lists that LoadSmokeControl replaces, and they start empty, so
 * reading them before a load gives empty sequences rather than null. The device-based sequences
 * are built from the cached devices on each read, so they reflect commands recorded later through
 * AddSmokeControlDeviceCommand. IconMap is filled by LoadScreens, not here.
 */
using System.Collections.Generic;
using System.Linq;
using Matrix.Common;
using Matrix.Common.Db;

namespace Matrix.Workstation
{
    public partial interface IMatrixDataCache
    {
        SmokeControlMode SmokeControlMode { get; }

        /// <summary>The seconds within which a smoke-control command must be verified.</summary>
        int SmokeControlTimeout { get; }

        IIcon GetIcon(int id);

        IEnumerable<IIcon> Icons { get; }

        IEnumerable<SmokeControlDevices> SmokeControlDevices { get; }

        IEnumerable<DbSmokeControlZone> SmokeControlZones { get; }

        IEnumerable<SmokeControlTimeOutDevices> GetSmokeControlTimeOutDevices { get; }

        IEnumerable<SmokeControlBuilding> SmokeControlBuildings { get; }

        IEnumerable<FloorMapping> FloorMappings { get; }

        IEnumerable<SmokeControlBuildingSchematicsLayout> SmokeControlBuildingSchematicsLayouts { get; }

        IEnumerable<SmokeControlWidgetConfiguration> SmokeControlWidgetConfigurations { get; }
    }

    /// <summary>
    /// The system's smoke-control options and schematics, and the icons by their key.
    /// </summary>
    public sealed partial class MatrixDataCache
    {
        /// <summary>
        /// Keyed by the database IconKey and filled in LoadScreens. GetIcon and Icons read from it.
        /// </summary>
        private Dictionary<int, Icon> IconMap { get; } = new Dictionary<int, Icon>();

        public SmokeControlMode SmokeControlMode => MatrixData.SmokeControlMode;

        public int SmokeControlTimeout => MatrixData.SmokeControlTimeout;

        /// <summary>
        /// Starts as an empty sequence so callers never see null before LoadSmokeControl runs. The
        /// same applies to the properties below.
        /// </summary>
        public IEnumerable<SmokeControlBuilding> SmokeControlBuildings { get; private set; } = Enumerable.Empty<SmokeControlBuilding>();

        public IEnumerable<FloorMapping> FloorMappings { get; private set; } = Enumerable.Empty<FloorMapping>();

        public IEnumerable<SmokeControlBuildingSchematicsLayout> SmokeControlBuildingSchematicsLayouts { get; private set; } = Enumerable.Empty<SmokeControlBuildingSchematicsLayout>();

        public IEnumerable<SmokeControlWidgetConfiguration> SmokeControlWidgetConfigurations { get; private set; } = Enumerable.Empty<SmokeControlWidgetConfiguration>();

        public IEnumerable<IIcon> Icons => IconMap.Values;

        /// <summary>
        /// This query is deferred, so each enumeration walks the current devices again. Devices
        /// without a smoke-control device are skipped.
        /// </summary>
        public IEnumerable<SmokeControlDevices> SmokeControlDevices => Devices.Select(d => d.SmokeControlDevice).Where(d => d != null);

        public IEnumerable<DbSmokeControlZone> SmokeControlZones { get; private set; } = Enumerable.Empty<DbSmokeControlZone>();

        /// <summary>
        /// ToList takes a snapshot at the moment of the read, unlike SmokeControlDevices. Later
        /// changes to the devices do not reach a list already returned.
        /// </summary>
        public IEnumerable<SmokeControlTimeOutDevices> GetSmokeControlTimeOutDevices => Devices.Select(d => d.SmokeControlTimeOutDevice).Where(d => d != null).ToList();

        public IEnumerable<SmokeControlDeviceCommand> GetSmokeControlDeviceCommands => Devices.Select(d => d.DeviceCommand).Where(c => c != null).ToList();

        /// <summary>Keeps the command as its device's last; a command of a device not in the cache is dropped.</summary>
        public void AddSmokeControlDeviceCommand(SmokeControlDeviceCommand command)
        {
            // Searches every cached device for a matching DeviceId, which is linear in the device
            // count. Only the first match found receives the command, and it replaces that
            // device's previous command.
            if (DeviceMap.Values.FirstOrDefault(d => d.DeviceId == command.DeviceID) is Device device)
                device.DeviceCommand = command;
        }

        public IIcon GetIcon(int id) => IconMap.TryGetValue(id, out var icon) ? icon : null;

        /// <summary>
        /// Load calls this last. Each ToList reads the database once here, so later reads of these
        /// properties do not query it again.
        /// </summary>
        private void LoadSmokeControl(IMatrixDB db)
        {
            SmokeControlBuildings = db.BuildingDetailsGetList().Select(b => new SmokeControlBuilding(b)).ToList();
            FloorMappings = db.FloorMappingGetList().Select(f => new FloorMapping(f)).ToList();
            SmokeControlBuildingSchematicsLayouts = db.BuildingSchematicsLayoutGetList().Select(c => new SmokeControlBuildingSchematicsLayout(c)).ToList();
            // The zones are kept as the database rows themselves, without wrapping them in a model
            // type.
            SmokeControlZones = db.SmokeControlZoneGetList().ToList();
            SmokeControlWidgetConfigurations = db.GetSmokeControlWidgetConfigurationList().Select(w => new SmokeControlWidgetConfiguration(w)).ToList();
        }
    }
}
