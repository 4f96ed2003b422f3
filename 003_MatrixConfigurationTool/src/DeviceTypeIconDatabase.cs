/*
 * Lists the device types that are in use in the matrix database, along with their default icon
 * files, and writes icon choices back. GetDeviceTypeIcons keeps only the MstStat device types that
 * at least one device uses. For each, a stored default icon path wins over the type's own icon
 * name plus ".png". Update keeps a stored default only when it differs from that built-in name.
 * UpdateIcons rewrites the path of each placed icon whose device has the type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Matrix.Common;
using Matrix.Common.Db;

namespace Matrix.ConfigurationTool {
    internal sealed class DeviceTypeIconDatabase {
        public DeviceTypeIconDatabase( IMatrixDB matrixDb, IMstStatDB mstStat ) {
            MatrixDb = matrixDb;
            MstStat  = mstStat;
        }

        private IMatrixDB MatrixDb { get; }
        private IMstStatDB MstStat { get; }

        public IEnumerable<PointTypeCategory> GetDeviceTypeCategories() {
            return MstStat.GetPointTypeCategories();
        }

        public IEnumerable<DbDeviceTypeIcon> GetDeviceTypeIcons() {
            // Duplicate types across devices collapse into one set entry, so each type in use is
            // listed once.
            var deviceTypes = MatrixDb.GetDeviceList().ToList().Select( d => d.DeviceType ).ToHashSet();

            foreach ( var dt in MstStat.GetDeviceTypes().Where( dt => deviceTypes.Contains( dt.Id ) ) ) {
                var defaults    = new DbDefaultDeviceIcon();
                // This is the fallback when no default is stored; for example, a type icon "x"
                // gives "x.png".
                var defaultIcon = string.Concat( dt.Icon, ".png" );

                if ( MatrixDb.GetDefaultDeviceIcon( ref defaults, dt.Id ) ) {
                    defaultIcon = defaults.IconPath.DefaultIfEmpty( defaultIcon );
                }

                yield return new DbDeviceTypeIcon( dt.Id, dt.Description.Translate( dt.NumDescription ), dt.CategoryKey, defaultIcon );
            }
        }

        public void Update( int deviceType, string fileName ) {
            var defaults = new DbDefaultDeviceIcon();

            var defaultIconName = GetDefaultIconFile( deviceType );

            // A null or empty name, or one equal to the built-in name, counts as no custom icon,
            // so any stored default row is deleted instead of kept.
            var hasCustomIcon = !string.IsNullOrEmpty( fileName ) && defaultIconName != fileName;

            if ( hasCustomIcon ) {
                if ( MatrixDb.GetDefaultDeviceIcon( ref defaults, deviceType ) ) {
                    defaults.IconPath = fileName;

                    MatrixDb.WriteDefaultDeviceIcon( ref defaults );
                } else {
                    MatrixDb.NewDefaultDeviceIcon( ref defaults, deviceType, fileName );
                }
            } else if ( MatrixDb.GetDefaultDeviceIcon( ref defaults, deviceType ) ) {
                MatrixDb.DeleteDefaultDeviceIcon( ref defaults );
            }
        }

        public void UpdateIcons( int deviceType, string fileName ) {
            var icons = ( IEnumerable<DbDeviceIcon> ) MatrixDb.GetDeviceIconList().ToList();

            // Each icon's device is looked up by network, node and point address, and only icons
            // of the given type whose path differs are written.
            foreach ( var icon in icons ) {
                var device = new DbDevice();

                MatrixDb.GetDevice( ref device, icon.NetworkNum, icon.NodeAddress, icon.PointAddress );

                if ( device.DeviceType == deviceType ) {
                    var dbi = new DbIcon();

                    if ( MatrixDb.GetIcon( ref dbi, icon.IconKey ) && dbi.IconPath != fileName ) {
                        dbi.IconPath = fileName;

                        MatrixDb.WriteIcon( ref dbi );
                    }
                }
            }
        }

        public string GetDefaultIconFile( int deviceType ) {
            var dt = MstStat.GetDeviceType( deviceType );

            // This uses the same naming rule as the fallback in GetDeviceTypeIcons, so Update's
            // comparison matches the listed default.
            return dt.Icon + ".png";
        }
    }

    internal sealed class DbDeviceTypeIcon {
        public DbDeviceTypeIcon( int deviceType, string deviceTypeName, int deviceTypeCategory, string iconPath ) {
            DeviceType         = deviceType;
            DeviceTypeName     = deviceTypeName;
            DeviceTypeCategory = deviceTypeCategory;
            IconPath           = iconPath;
        }

        public int DeviceType { get; }
        public string DeviceTypeName { get; }
        public int DeviceTypeCategory { get; }
        public string IconPath { get; }
    }
}
