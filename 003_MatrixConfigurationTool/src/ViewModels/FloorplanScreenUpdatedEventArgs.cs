/*
 * Carries what changed when the floorplan tree adds or edits a screen: the screen, whether it is
 * new, its name before an edit, and the extract matches from the editor.
 */
using System.Collections.Generic;
using Honeywell.Ldc.Ui;

namespace Matrix.ConfigurationTool.ViewModels
{
    internal sealed class FloorplanScreenUpdatedEventArgs
    {
        public FloorplanScreenUpdatedEventArgs(FloorplanScreenViewModel screen, bool isNew, string oldScreenName, IEnumerable<ExtractMatch> icons)
        {
            this.Screen = screen;
            this.IsNew = isNew;
            this.OldScreenName = oldScreenName;
            this.Icons = icons;
        }

        public bool IsNew { get; }

        public string OldScreenName { get; }

        /// <summary>
        /// False for additions, which pass a null old name.
        /// </summary>
        public bool IsNameChanged => this.OldScreenName != null && this.Screen.Name != this.OldScreenName;

        public FloorplanScreenViewModel Screen { get; }

        public IEnumerable<ExtractMatch> Icons { get; }
    }
}
