/*
 * Pairs a legacy floor with the screen created for it and the path its background image was copied
 * to, and exposes the keys that background-image steps read through IBackgroundImageConversion.
 */
using Matrix.Common;
using Matrix.Common.Db;

namespace Matrix.IncidentMonitorDataMigration {
    internal sealed class FloorConversion : ImportConversion<IncidentMonitorFloor, DbScreen>, IBackgroundImageConversion {
        public FloorConversion(IncidentMonitorFloor legacy, DbScreen @new, string newBackgroundFilePath) : base(legacy,
            @new) {
            NewBackgroundFilePath = newBackgroundFilePath;
        }

        public string NewBackgroundFilePath { get; }

        public int NewScreenKey => New.ScreenKey;

        public int LegacyScreenId => Legacy.Id;
    }
}
