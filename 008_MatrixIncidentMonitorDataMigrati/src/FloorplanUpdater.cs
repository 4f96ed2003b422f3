/*
 * Rebuilds each screen's drawing file after migration and brings the device icon positions into
 * the drawing's normalized space. For every floor screen and then the campus screen, one Draw
 * surface loads the new background, the existing screen<key>.draw file and a placeholder icon for
 * each device on that legacy screen. It then normalizes to the legacy screen size, copies the
 * adjusted icon rectangles back into the DbIconScreen objects and saves the file. A second pass
 * walks the IconScreen table in the Matrix database and writes those rectangles into each row
 * whose icon and screen keys match.
 */
using System.Collections.Generic;
using Honeywell.Ldc.Ui;
using Matrix.Common;
using Matrix.Common.Db;
using System.IO;
using System;
using System.Linq;
using System.Windows;

namespace Matrix.IncidentMonitorDataMigration
{
    internal sealed class FloorplanUpdater
    {
        public FloorplanUpdater(MatrixSystemDirectory matrixSystemDirectory, IEnumerable<FloorConversion> floorConversions, CampusConversion campusConversion, IEnumerable<DeviceConversion> deviceConversions)
        {
            MatrixSystemDirectory = matrixSystemDirectory;

            CampusConversion = campusConversion;
            FloorConversions = floorConversions;
            DeviceConversions = deviceConversions;
        }

        private MatrixSystemDirectory MatrixSystemDirectory { get; }
        private CampusConversion CampusConversion { get; }
        private IEnumerable<FloorConversion> FloorConversions { get; }
        private IEnumerable<DeviceConversion> DeviceConversions { get; }

        public void Upgrade()
        {
            // The campus screen is appended after the floors, so it is processed last.
            var screens = new List<IBackgroundImageConversion>(FloorConversions) { CampusConversion };
            var iconScreenLookup = new Dictionary<string, DbIconScreen>();

            using (Draw draw = new Draw())
            {
                // The width is chosen once from the campus record's flag and used for every
                // screen.
                int screenWidth = CampusConversion.Legacy.Is22Inch
                    ? IncidentMonitorScreen.Width22
                    : IncidentMonitorScreen.Width19;

                draw.Create(IntPtr.Zero, 0, 0, 1, 1);

                foreach (var screen in screens)
                {
                    // A null or empty background path skips the background, but the screen is
                    // still rebuilt and saved.
                    if (screen.NewBackgroundFilePath?.Length > 0)
                    {
                        draw.CreateBackground(screen.NewBackgroundFilePath, screenWidth, IncidentMonitorScreen.Height);
                    }

                    string existingDrawFilePath = MatrixSystemDirectory.WorkingSystem.BackgroundObjects.GetFilePath($"screen{screen.NewScreenKey}.draw");
                    if (File.Exists(existingDrawFilePath))
                    {
                        draw.CreateImage(existingDrawFilePath);
                    }

                    List<KeyValuePair<Honeywell.Ldc.Ui.Icon, DeviceConversion>> newIcons = new List<KeyValuePair<Honeywell.Ldc.Ui.Icon, DeviceConversion>>();
                    // Devices are matched to the screen by their legacy ScreenId against the
                    // screen's legacy id.
                    foreach (var devConverstion in DeviceConversions.Where(x => x.Legacy.ScreenId == screen.LegacyScreenId).ToList())
                    {
                        // Placeholder icons with empty text, created so that their rectangles can
                        // be read back after Normalize.
                        var icon = draw.CreateIcon(string.Empty, string.Empty, devConverstion.New.Left, devConverstion.New.Top, devConverstion.New.Width, devConverstion.New.Height);
                        newIcons.Add(new KeyValuePair<Honeywell.Ldc.Ui.Icon, DeviceConversion>(icon, devConverstion));
                    }

                    draw.Normalize(screenWidth, IncidentMonitorScreen.Height);

                    foreach (var icon in newIcons)
                    {
                        var rect = new Rect(icon.Key.Left, icon.Key.Top, icon.Key.Width, icon.Key.Height);
                        var iconScreen = icon.Value.New;
                        iconScreen.Left = rect.Left;
                        iconScreen.Top = rect.Top;
                        iconScreen.Width = rect.Width;
                        iconScreen.Height = rect.Height;

                        // Add throws if the same icon and screen key pair shows up twice across
                        // all screens.
                        iconScreenLookup.Add(GetIconScreenKey(iconScreen), iconScreen);
                    }

                    draw.Save(MatrixSystemDirectory.WorkingSystem.BackgroundObjects.GetFilePath($"screen{screen.NewScreenKey}.draw"));
                    // Both the background and the elements are cleared so the next screen starts
                    // from an empty surface.
                    draw.ClearBackground();
                    draw.Clear();
                }
            }

            // The database pass runs only after every drawing has been saved and the Draw surface
            // disposed.
            using (var iconScreenDatabase = new DaoDatabaseBulkOperation(this.MatrixSystemDirectory.WorkingSystem.MatrixDbFile, MatrixDb.MatDBPwd))
            {
                iconScreenDatabase.BeginUpdate("IconScreen");
                while (!iconScreenDatabase.IsEndOfFile)
                {
                    int iconKey = (int)iconScreenDatabase.GetValue("IconKey");
                    int screenKey = (int)iconScreenDatabase.GetValue("ScreenKey");

                    // Keys use the same "<iconKey> <screenKey>" form as GetIconScreenKey, so icon
                    // 12 on screen 3 gives "12 3". Rows with no match are left as they are.
                    if (iconScreenLookup.TryGetValue($"{iconKey} {screenKey}", out DbIconScreen iconScreen))
                    {
                        iconScreenDatabase.BeginEditRecord();
                        iconScreenDatabase.SetValue("IconLeft", iconScreen.Left);
                        iconScreenDatabase.SetValue("IconTop", iconScreen.Top);
                        iconScreenDatabase.SetValue("IconWidth", iconScreen.Width);
                        iconScreenDatabase.SetValue("IconHeight", iconScreen.Height);
                        iconScreenDatabase.EndRecord();
                    }

                    // MoveNext runs for every row, edited or not, so the loop reaches the end of
                    // the table.
                    iconScreenDatabase.MoveNext();
                }

                iconScreenDatabase.EndUpdate();
            }
        }

        private static string GetIconScreenKey(DbIconScreen screen)
        {
            return $"{screen.IconKey} {screen.ScreenKey }";
        }
    }
}
