using System.Collections.Generic;
using System.Linq;
using Matrix.Common.Db;
using Matrix.ConfigurationTool.ViewModels;

namespace Matrix.ConfigurationTool.DatabaseEditor
{
    /// <summary>
    /// A button on a screen: an Icon row joined to its IconScreen row.
    /// </summary>
    internal abstract class ButtonViewModel : ItemViewModel
    {
        /// <param name="isIconRequired">False where the button can be drawn without an image (a navigation area).</param>
        protected ButtonViewModel(IRecordset record, SystemFileLocator fileLocator, IFileDialog2 fileDialog, IReadOnlyCollection<SelectorViewModel> screens, bool isIconRequired)
        {
            Id = (int)record["IconKey"];
            // The caption is limited to 255 characters.
            Caption = new TextValueViewModel(record["Caption"]?.ToString(), 255);
            Screen = new SelectionValueViewModel(screens.FirstOrDefault(s => s.Id == (int)record["IconScreen.ScreenKey"]), screens);
            Icon = new FileValueViewModel(record["FilePath"]?.ToString(), new FileDestination(fileLocator, dir => dir.Buttons), fileDialog, isIconRequired);
            IconWidth = new DoubleValueViewModel((double)record["IconWidth"]);
        }

        public int Id { get; }

        public TextValueViewModel Caption { get; }

        public SelectionValueViewModel Screen { get; }

        public FileValueViewModel Icon { get; }

        public DoubleValueViewModel IconWidth { get; }
    }
}
