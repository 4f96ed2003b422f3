/*
 * Turns each building's legacy floors into floor screens under the building's screen, and copies
 * each floor's background image into the working system's backgrounds folder. Floors are ordered
 * by level. When a building has more than ten, they are split into consecutive groups, and each
 * group gets its own range screen between the building and its floors. Import is lazy: screens,
 * properties and file copies happen only as the caller enumerates, and enumerating again repeats
 * them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Matrix.Common;
using Matrix.Common.Db;

namespace Matrix.IncidentMonitorDataMigration {
    internal sealed class FloorSetMigrator {
        /// <summary>
        /// Caps the floors in a group: above ten floors the group count is ceil(n/10), and
        /// ceil(n/ceil(n/10)) never exceeds ten.
        /// </summary>
        private const int MaxFloors = 10;

        public FloorSetMigrator(MatrixDbAccessor matrixDb, MatrixSystemDirectory matrixSystemDirectory,
            IncidentMonitorDataDirectory incidentMonitorDataDirectory,
            IEnumerable<BuildingConversion> buildingConversions) {
            MatrixDb = matrixDb;
            MatrixSystemDirectory = matrixSystemDirectory;
            IncidentMonitorDataDirectory = incidentMonitorDataDirectory;
            BuildingConversions = buildingConversions;
        }

        private MatrixDbAccessor MatrixDb { get; }

        private MatrixSystemDirectory MatrixSystemDirectory { get; }

        private IncidentMonitorDataDirectory IncidentMonitorDataDirectory { get; }

        private IEnumerable<BuildingConversion> BuildingConversions { get; }

        public IEnumerable<FloorConversion> Import() {
            foreach (var buildingConversion in BuildingConversions) {
                var legacyFloors =
                    buildingConversion.Legacy.Floors.OrderBy(f => f.Level)
                        .ToList();
                // Examples: 25 floors give 3, split 9, 9, 7; 20 give 2, split 10, 10; exactly 10
                // give 1; fewer than 10 give 0, which SplitList turns into a single group.
                var splitSize = legacyFloors.Count > MaxFloors && legacyFloors.Count % MaxFloors != 0
                    ? legacyFloors.Count / MaxFloors + 1
                    : legacyFloors.Count / MaxFloors;
                var splitFloors = SplitList(legacyFloors, splitSize);
                foreach (var list in splitFloors) {
                    var floors = list.ToList();
                    var parentKey = buildingConversion.New.ScreenKey;
                    if (splitFloors.Count > 1) {
                        // Since floors are sorted by level, the range screen is named from the
                        // group's first and last elevator labels, which fill %1 and %2 of
                        // translated text 10877.
                        var name = "Floors %1-%2".Translate(10877, floors.First().ElevatorLabel, floors.Last().ElevatorLabel);
                        parentKey = MatrixDb.AddScreen(parentKey, 0, name, string.Empty).ScreenKey;
                    }

                    foreach (var fvFloor in floors) {
                        // With no image the path is null; Path.GetFileName(null) is null, and
                        // AddScreen stores that as an empty string.
                        var backgroundImagePath = ImportBackgroundFile(fvFloor);
                        var matrixFloor = MatrixDb.AddScreen(parentKey, 0,
                            string.Format("{0}-{1}", fvFloor.ElevatorLabel, fvFloor.Description),
                            Path.GetFileName(backgroundImagePath));
                        // AddScreenProperty skips blank labels, so such floors get no Elevator
                        // Label property.
                        MatrixDb.AddScreenProperty(matrixFloor.ScreenKey, "Elevator Label".Translate(10832),
                            fvFloor.ElevatorLabel);
                        yield return new FloorConversion(fvFloor, matrixFloor, backgroundImagePath);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the name "screen" + Id + extension, e.g. screen12.png. When that file exists in
        /// the floorplans directory, the method copies it to the working system's backgrounds path
        /// and returns that destination. It returns null when the extension is blank or the source
        /// file is missing.
        /// </summary>
        private string ImportBackgroundFile(IncidentMonitorFloor fvFloor) {
            string newPath = null;
            if (!string.IsNullOrWhiteSpace(fvFloor.BackgroundImageFileExtension)) {
                var floorplanFileName = "screen" + fvFloor.Id + fvFloor.BackgroundImageFileExtension;
                if (MatrixSystemDirectory.FileExists(
                    FileSystem.CombinePaths(IncidentMonitorDataDirectory.FloorplansDirectory,
                        floorplanFileName))) {
                    var fvFloorplanFilePath =
                        MatrixSystemDirectory.WorkingSystem.Backgrounds.GetFilePath(floorplanFileName);
                    newPath = fvFloorplanFilePath;
                    MatrixSystemDirectory.CopyFile(
                        FileSystem.CombinePaths(IncidentMonitorDataDirectory.FloorplansDirectory,
                            floorplanFileName),
                        fvFloorplanFilePath, true);
                }
            }

            return newPath;
        }

        /// <summary>
        /// Cuts the list into splitSize runs of ceil(Count/splitSize) items, with the last run
        /// taking the rest; splitSize is a double, so 25/3 stays fractional. With fewer items than
        /// parts, or fewer than one part, the list itself is the only element.
        /// </summary>
        private static List<List<T>> SplitList<T>(List<T> list, double splitSize) {
            var retVal = new List<List<T>>();
            if (list.Count < splitSize || splitSize < 1) {
                retVal.Add(list);
                return retVal;
            }

            var partitionSize = (int)Math.Ceiling(list.Count / splitSize);
            var start = 0;
            for (var i = 0; i < splitSize; i++) {
                retVal.Add(list.GetRange(start, Math.Min(list.Count - start, partitionSize)));
                start = start + partitionSize;
            }

            return retVal;
        }
    }
}
