/*
 * Wraps one information label record for editing: its key, a caption capped at 255 characters, and
 * an image file placed in the Labels directory.
 */
using System.Collections.Generic;
using Matrix.Common.Db;
using Matrix.ConfigurationTool;
using Matrix.ConfigurationTool.ViewModels;

namespace Matrix.ConfigurationTool.DatabaseEditor
{
    internal sealed class InformationLabelViewModel : ItemViewModel
    {
        public InformationLabelViewModel(IRecordset record, SystemFileLocator fileLocator, IFileDialog2 fileDialog, IReadOnlyCollection<IconLink> iconLinks)
        {
            // Linked media is built from the icon links passed in, not from this record.
            LinkedMedia = new LinkedMediaViewModel(iconLinks, fileLocator, fileDialog);
            Id = (int)record["IconKey"];
            // ToString rather than a cast, so the caption is read as text whatever the field's
            // stored type.
            Caption = new TextValueViewModel((record["Caption"]).ToString(), 255);
            Icon = new FileValueViewModel((string)record["FilePath"], new FileDestination(fileLocator, dir => dir.Labels), fileDialog);
        }

        public int Id { get; }
        public TextValueViewModel Caption { get; }
        public FileValueViewModel Icon { get; }
        public LinkedMediaViewModel LinkedMedia { get; }
    }
}
