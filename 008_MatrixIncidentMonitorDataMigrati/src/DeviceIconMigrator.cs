/*
 * Copies the icon image of each legacy object with a numeric object class into the working system.
 * Device and zone objects go to the device icons folder and get a device type from DeviceMigrator;
 * all other classes go to the labels folder. The icon name comes from the object's own image file,
 * else from its object type's base image plus .bmp, else from the unknown-icon default.
 * CopyIconFile looks for the file in the legacy Resources folder and then in the application's
 * Icons folder. When it copies a new device icon, it also registers that icon as the default for
 * the device type.
 */
using Matrix.Common;
using Matrix.Common.Db;
using System.IO;

namespace Matrix.IncidentMonitorDataMigration
{
    internal sealed class DeviceIconMigrator
    {
        public DeviceIconMigrator(
            IncidentMonitorDb incidentMonitorDb,
            MatrixSystemDirectory matrixSystemDirectory,
            IncidentMonitorDataDirectory incidentMonitorDataDirectory,
            MatrixDbAccessor matrixDb)
        {
            IncidentMonitorDb = incidentMonitorDb;
            MatrixSystemDirectory = matrixSystemDirectory;
            IncidentMonitorDataDirectory = incidentMonitorDataDirectory;
            MatrixDb = matrixDb;
        }

        private IncidentMonitorDataDirectory IncidentMonitorDataDirectory { get; }
        private MatrixSystemDirectory MatrixSystemDirectory { get; }
        private IncidentMonitorDb IncidentMonitorDb { get; }

        private MatrixDbAccessor MatrixDb { get; }

        public void Import()
        {
            foreach (IncidentMonitorObject obj in IncidentMonitorDb.GetObjects())
            {
                // Objects whose ObjectClass is not an integer get no icon.
                if (int.TryParse(obj.ObjectClass, out int objectClass))
                {
                    int type = 0;

                    string defaultIconName = DbIcon.UnknownIcon;

                    FileSystemDirectory iconDirectory;

                    var incidentMonitorObjectTypeClass = (IncidentMonitorObjectTypeClass)objectClass;
                    if (incidentMonitorObjectTypeClass == IncidentMonitorObjectTypeClass.Device || incidentMonitorObjectTypeClass == IncidentMonitorObjectTypeClass.Zone)
                    {
                        type = DeviceMigrator.GetDeviceType(obj.ObjectType);

                        iconDirectory = MatrixSystemDirectory.WorkingSystem.DeviceIcons;
                    }
                    else
                    {
                        iconDirectory = MatrixSystemDirectory.WorkingSystem.Labels;
                    }

                    if (!string.IsNullOrEmpty(obj.IconImageFile))
                    {
                        // custom name specified
                        defaultIconName = Path.GetFileName(obj.IconImageFile);
                    }
                    else
                    {
                        string iconImageBase = IncidentMonitorDb.GetObjectType(obj.ObjectType)?.Image;
                        if (!string.IsNullOrEmpty(iconImageBase))
                        {
                            // no custom name, but base icon name present
                            defaultIconName = $"{iconImageBase}.bmp";
                        }
                    }


                    // Runs once per object, so an icon shared by many objects is copied only once
                    // because of the Contains check.
                    CopyIconFile(defaultIconName, iconDirectory, type);
                }
            }
        }

        private void CopyIconFile(string iconName, FileSystemDirectory destinationDirectory, int deviceType = 0)
        {
            string iconPath = FileSystem.CombinePaths(IncidentMonitorDataDirectory.ResourcesDirectory, iconName);

            // The legacy Resources folder is tried first, so a legacy file wins over an
            // application icon of the same name.
            if (!MatrixSystemDirectory.FileExists(iconPath))
            {
                iconPath = FileSystem.CombinePaths(MatrixSystemDirectory.ApplicationDirectory, "Icons", iconName);

                if (!MatrixSystemDirectory.FileExists(iconPath))
                {
                    // An icon found in neither folder is skipped without an error.
                    return;
                }
            }

            // For an icon already in the folder, nothing is copied and no default is added. So
            // only the first object that brings a given icon sets the default icon for its device
            // type.
            if (!destinationDirectory.Contains(iconName))
            {
                destinationDirectory.AddFile(iconPath);

                // Type 0 covers every non-device class and any device whose type resolved to 0;
                // these get no default icon.
                if (deviceType != 0)
                {
                    MatrixDb.AddDefaultIcon(deviceType, iconName);
                }
            }
        }
    }
}
