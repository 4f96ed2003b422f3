/*
 * Turns legacy annotation records into text elements in per-screen drawing files. Import groups
 * the annotation objects by screen id and picks, for each group, the floor conversion whose legacy
 * id matches or else the campus conversion. It reuses one Draw surface: each annotation in the
 * group goes through CreateTextElement, then the surface is saved as screen<NewScreenKey>.draw in
 * the background objects folder and cleared before the next group. CreateTextElement reads colour,
 * font name and orientation from the record's key-value data, then grows the font until the
 * measured label reaches the box width.
 */
using System.Collections.Generic;
using Honeywell.Ldc.Ui;
using Matrix.Common.Db;
using System.Linq;
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media;
using Matrix.Common;

namespace Matrix.IncidentMonitorDataMigration
{
    internal sealed class AnnotationMigrator
    {
        public AnnotationMigrator(IncidentMonitorDb incidentMonitorDb, MatrixSystemDirectory matrixSystemDirectory, IEnumerable<FloorConversion> floorConversions, CampusConversion campusConversion)
        {
            FloorConversions = floorConversions;
            IncidentMonitorDb = incidentMonitorDb;
            MatrixSystemDirectory = matrixSystemDirectory;
            CampusConversion = campusConversion;
        }

        private IncidentMonitorDb IncidentMonitorDb { get; }
        private MatrixSystemDirectory MatrixSystemDirectory { get; }
        private CampusConversion CampusConversion { get; }
        private IEnumerable<FloorConversion> FloorConversions { get; }

        public void Import()
        {
            var annotations = IncidentMonitorDb.GetObjects()
                .Where(fvObj => fvObj.ObjectType == "Annotation")
                // A missing screen id is treated as 1, so those annotations join screen 1's.
                .GroupBy(fvObj => fvObj.ScreenId.GetValueOrDefault(1))
                .ToDictionary(fvObj => fvObj.Key, fvObj => fvObj.ToList());

            using (var draw = new Draw())
            {

                // Created once, with no window handle and a 1 by 1 size, and reused for every
                // screen group.
                draw.Create(IntPtr.Zero, 0, 0, 1, 1);

                foreach (var annotationGroup in annotations)
                {
                    // An id with no matching floor falls back to the campus screen.
                    IBackgroundImageConversion floorConversion = (IBackgroundImageConversion)FloorConversions.FirstOrDefault(fvFloor => fvFloor.Legacy.Id == annotationGroup.Key) ?? CampusConversion;

                    // Reached only when no floor matches and the campus conversion passed in was
                    // null; that group's annotations are then dropped.
                    if (floorConversion == null)
                    {
                        continue;
                    }

                    foreach (var fvAnnotation in annotationGroup.Value)
                    {
                        CreateTextElement(fvAnnotation, draw);
                    }
                    draw.Save(MatrixSystemDirectory.WorkingSystem.BackgroundObjects.GetFilePath($"screen{floorConversion.NewScreenKey}.draw"));
                    // Clearing after the save keeps the next group's file from also holding this
                    // group's annotations.
                    draw.Clear();
                }
            }
        }

        private static void CreateTextElement(IncidentMonitorObject fvAnnotation, Draw draw)
        {
            var fieldData = IncidentMonitorDb.KeyValueFieldData.Parse(fvAnnotation.Data);
            // Missing position or size values become 0.
            Rect textBounds = new Rect(fvAnnotation.Left.GetValueOrDefault(), fvAnnotation.Top.GetValueOrDefault(), fvAnnotation.Width.GetValueOrDefault(), fvAnnotation.Height.GetValueOrDefault());

            int color;
            if (!int.TryParse(fieldData.GetValue("Annotation.FontColor"), out color))
            {
                // Fallback when the colour is missing or not an integer: opaque black, converted
                // to a Win32 colour value.
                color = System.Windows.Media.Color.FromArgb(255, 0, 0, 0).ToWin32();
            }

            string fontName = fieldData.GetValue("Annotation.FontName") ?? "Arial";

            // Any value other than exactly "horizontal", including a missing one, gives Vertical.
            TextOrientation fontOrientation = fieldData.GetValue("Annotation.Orientation") == "horizontal"
                    ? TextOrientation.Horizontal
                    : TextOrientation.Vertical;

            // The font size is taken from LocationLabel; if it is not a positive number the text
            // starts at 1 point and grows to the box width below.
            if (!int.TryParse(fvAnnotation.LocationLabel, out int fontSize) || fontSize < 1)
            {
                fontSize = 1;
            }

            using (Font font = new Font(fontName, fontSize))
            {
                var size = TextRenderer.MeasureText(fvAnnotation.Label, font);
                // The size grows one point at a time and stops at the first size whose measured
                // width is at least the box width. For a 100-wide box, if 11 pt measures 96 and 12
                // pt measures 104, the result is 12. An empty label measures 0 wide, and a
                // zero-width box also ends the loop at once.
                while (size.Width > 0 && size.Width < textBounds.Width)
                {
                    using (Font updatedFont = new Font(fontName, ++fontSize))
                    {
                        size = TextRenderer.MeasureText(fvAnnotation.Label, updatedFont);
                    }
                }
            }

            // The final fontSize can make the text a little wider than the box, since the loop
            // stops only once the box width is reached or passed.
            draw.CreateTextElement(fvAnnotation.Label, textBounds.Left, textBounds.Top, textBounds.Width, textBounds.Height, color, fontSize, fontName, (int)fontOrientation);
        }

        /// <summary>
        /// Passed to Draw as an int: Horizontal is 0 and Vertical is 1.
        /// </summary>
        private enum TextOrientation
        {
            Horizontal,
            Vertical
        }
    }
}
