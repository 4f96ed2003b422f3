/*
 * Tests the Draw library in three ways. The first builds a drawing with no window, scales it,
 * saves it and loads it back into a second Draw. The second saves text elements and runs Extract
 * with a regular-expression criterion. The third hosts the WinForms drawing and overview controls
 * in a shown Form, sends a mouse-down through reflection and checks the order of the raised
 * events. Each test runs against its own temporary folder, which File fills with small text files
 * and Dispose deletes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Matrix.Tests.Honeywell
{
    // Inside the namespace, so that Draw is the library's class and not the engine stand-in's namespace.
    using global::Honeywell.Ldc.Ui;

    public sealed class DrawTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own GUID-named folder
        /// and saved files never collide.
        /// </summary>
        private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "DrawTests-" + Guid.NewGuid())).FullName;

        public void Dispose()
        {
            // The recursive delete also removes the saved .draw files and the files made by File.
            Directory.Delete(dir, true);
        }

        private string File(string name, string content = "x")
        {
            string path = Path.Combine(dir, name);
            System.IO.File.WriteAllText(path, content);
            return path;
        }

        // Headless drawing as 008 does it, then the saved file loaded back.
        [Fact]
        public void HeadlessDrawingSavesAndLoadsBack()
        {
            string saved = Path.Combine(dir, "screen1.draw");
            using (Draw draw = new Draw())
            {
                // Uses a zero window handle and a 1x1 area, so the drawing is made without any
                // window.
                draw.Create(IntPtr.Zero, 0, 0, 1, 1);
                Assert.NotNull(draw.CreateBackground(File("floor.png"), 800, 600));
                draw.CreateImage(File("logo.png"), 40, 30);
                Icon icon = draw.CreateIcon("Smoke 1", string.Empty, 100, 50, 20, 20);
                draw.CreateTextElement("Lobby", 10, 10, 80, 20, 0xFF, 12, "Arial", 0);
                // Scaling from the 800x600 background to 1600x1200 doubles every coordinate, so
                // the icon at 100,50 sized 20x20 becomes 200,100 sized 40x40.
                draw.Normalize(1600, 1200);
                Assert.Equal(new[] { 200.0, 100, 40, 40 }, new[] { icon.Left, icon.Top, icon.Width, icon.Height });
                // Saving after Normalize writes the scaled positions, which is why the reload
                // below expects Left to be 200.
                draw.Save(saved);
            }

            using (Draw draw = new Draw())
            {
                draw.Create(IntPtr.Zero, 0, 0, 1, 1);
                draw.CreateImage(saved, true);
                // Reads every element by index, from 0 to ElementCount - 1.
                Element[] elements = Enumerable.Range(0, (int)draw.ElementCount).Select(i => draw.GetElement((uint)i)).ToArray();
                // Only three types are expected for four things created, so the background does
                // not appear among the elements.
                Assert.Equal(new[] { ElementTypeEnum.ET_IMG, ElementTypeEnum.ET_ICON, ElementTypeEnum.ET_TEXT }, elements.Select(e => e.Type).ToArray());
                Icon icon = draw.GetIcon(0);
                Assert.Equal("Smoke 1", icon.Caption);
                Assert.Equal(200, icon.Left);
            }
        }

        // 003's background-point import: text in a drawing matched against criteria.
        [Fact]
        public void ExtractFindsMatchingText()
        {
            string saved = Path.Combine(dir, "plan.draw");
            using (Draw draw = new Draw())
            {
                draw.Create(IntPtr.Zero, 0, 0, 1, 1);
                // Only this text fits the pattern of two capitals, a dash, digits, a dash and
                // digits; "Lobby" must not match.
                draw.CreateTextElement("SD-1-12", 30, 40, 50, 10, 0, 8, "Arial", 0);
                draw.CreateTextElement("Lobby", 0, 0, 50, 10, 0, 8, "Arial", 0);
                draw.Save(saved);

                List<ExtractMatch> matches = new List<ExtractMatch>();
                using (ExtractCriteria criteria = new ExtractCriteria { Id = 7, RegEx = @"^[A-Z]{2}-\d+-\d+$" })
                {
                    // Extract reads the saved file path rather than the open drawing, so Save must
                    // come first.
                    draw.Extract(matches, saved, new List<ExtractCriteria> { criteria });
                }

                ExtractMatch match = Assert.Single(matches);
                // CriteriaId carries the criterion's Id of 7, and X and Y are the matched
                // element's left and top of 30 and 40.
                Assert.Equal((7, "SD-1-12", 30.0, 40.0), (match.CriteriaId, match.MatchText, match.X, match.Y));
                match.Dispose();
            }
        }

        // The WinForms controls in a Form (Xvfb): an icon is taken, icon and mouse events come through.
        [Fact]
        public void WinFormsControlsRaiseIconAndMouseEvents()
        {
            using (Form form = new Form { Width = 400, Height = 300 })
            {
                DrawControlWinForms control = new DrawControlWinForms { Dock = DockStyle.Fill };
                OverviewControlWinForms overview = new OverviewControlWinForms { Dock = DockStyle.Right, Width = 80 };
                form.Controls.Add(control);
                form.Controls.Add(overview);
                form.Show();
                // Pumps pending window messages so the control's handle exists before IsCreated is
                // checked.
                Application.DoEvents();
                Assert.True(control.IsCreated);

                List<string> seen = new List<string>();
                // The handlers are attached before CreateIcon, so the create event is recorded.
                control.IconCreate += (s, e) => seen.Add("create " + e.Id);
                control.IconDelete += (s, e) => seen.Add("delete " + e.Id);
                control.MouseLeftButtonDown += (s, e) => seen.Add("down " + e.IconId);
                // The icon spans 50 to 70 across and 40 to 60 down, so the click at 60,50 below
                // falls inside it and carries its Id.
                Icon icon = control.CreateIcon("Pull 3", string.Empty, 50, 40, 20, 20);
                // The stand-in's hand-in point for the input a user would give the engine's window.
                Type input = Type.GetType("Draw.Input, Draw.Native");
                // Both types are found by assembly-qualified name at run time, so the test needs
                // no compile-time reference to that assembly.
                object down = Enum.Parse(Type.GetType("Draw.AreaEvent, Draw.Native"), "MouseLButtonDown");
                // Calls the static Mouse method with the control's native handle, the event and
                // the point.
                input.GetMethod("Mouse").Invoke(null, new object[] { control.native_handle.native_handle, down, 60, 50 });
                control.DeleteElement(icon);

                // The list must hold create, down and delete in this order.
                Assert.Equal(new[] { "create " + icon.Id, "down " + icon.Id, "delete " + icon.Id }, seen);
                form.Close();
            }
        }
    }
}
