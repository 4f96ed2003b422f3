/*
 * Shows an open-file dialog for a file destination and classifies the chosen file so the caller
 * knows whether to copy it in. The dialog and the last folder used per destination are static, so
 * every instance shares them for the life of the process. After the user picks a file, the
 * extension is checked against the last part of the filter and animated GIFs are rejected; either
 * rejection shows a message and returns a cancelled result. DXF files are checked and problems are
 * reported, but the file is still returned. A file already in the destination is returned as not
 * new. A file whose name collides with one there asks the user to overwrite, keep both or cancel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Matrix.Common;
using Microsoft.Win32;
using System.IO;
using Matrix.ConfigurationTool.Validations;

namespace Matrix.ConfigurationTool.ViewModels
{
    internal sealed class FileDialog2 : IFileDialog2
    {

        private static OpenFileDialog Dialog { get; } = new OpenFileDialog() { CheckFileExists = true };

        /// <summary>
        /// Keyed by the destination's `RelativePath`, ignoring case. It remembers the folder of the
        /// last accepted file for each destination.
        /// </summary>
        private static Dictionary<string, string> InitialDirectories { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);


        public FileDialog2(IMessageDialog messageDialog)
        {
            this.MessageDialog = messageDialog;
        }

        private IMessageDialog MessageDialog { get; }



        public FileDialogResult GetFile(FileDestination fileDestination, string fileName = null, string filter = null)
        {
            Dialog.Filter = filter ?? GetFilter(fileDestination.RelativePath);
            Dialog.FileName = fileName ?? string.Empty;
            // Falls back to the destination's default folder when nothing has been remembered for
            // its relative path.
            Dialog.InitialDirectory = InitialDirectories.GetValueOrDefault(fileDestination.RelativePath, fileDestination.DefaultDirectory);
            var filePath = Dialog.ShowDialog() == true ? Dialog.FileName : null;
            if (filePath == null)
            {
                return FileDialogResult.Cancelled;
            }
            var ext = Path.GetExtension(filePath).ToUpperInvariant();
            // Takes the text after the last `|` in the filter, splits it on `;`, strips leading
            // spaces and `*`, and uppercases each part. Example: `|*.png;*.bmp;` gives `.PNG`,
            // `.BMP` and an empty entry from the trailing `;`.
            var fileExtPattern = Dialog.Filter.Split('|').LastOrDefault()?.Split(';').Select((e) => e.TrimStart(' ', '*').ToUpperInvariant()) ?? new string[0];
            var fileExts = fileExtPattern.ToList();
            // An empty entry or `.*` accepts any extension, so only filters without a trailing `;`
            // or a wildcard actually restrict the file type.
            if (!fileExts.Contains(string.Empty) && !fileExts.Contains(".*") && !fileExts.Contains(ext))
            {
                this.MessageDialog.OpenMessage("Invalid File".Translate(1092), "");
                return FileDialogResult.Cancelled;

            }
            #region Animation Check
            if (ext == ".GIF")
            {
                // The image is loaded only to test for animation and is disposed by the `using`
                // block before the method returns.
                using (var img = System.Drawing.Image.FromFile(filePath))
                {
                    if (System.Drawing.ImageAnimator.CanAnimate(img))
                    {
                        this.MessageDialog.OpenMessage("Animated images cannot be displayed.".Translate(6816), "");
                        return FileDialogResult.Cancelled;
                    }
                }
            }

            #endregion

            // The folder is remembered only after the file has passed the extension and animation
            // checks.
            InitialDirectories.AddOrReplace(fileDestination.RelativePath, Path.GetDirectoryName(filePath));
           
            // A file whose name is not yet in the destination is treated as new and not to be
            // overwritten, so the caller copies it in.
            if (!fileDestination.ContainsFileName(filePath))
            {
                this.ValidateDXFDoc(filePath, ext);
                return new FileDialogResult(filePath, false, true);
            }
            // The exact file already lives in the destination, so it is used where it is and not
            // copied.
            if (fileDestination.ContainsFilePath(filePath))
            {
                return new FileDialogResult(filePath, false, false);
            }
            // Otherwise a same-named file exists elsewhere. The user decides whether to overwrite
            // it, keep both (new but not overwriting), or cancel.
            var overwriteDialogViewModel = new OverwriteDialogViewModel();
            var overwriteDialog = new OverwriteDialog(overwriteDialogViewModel);
            overwriteDialog.TryShowWindow(this.MessageDialog);
            this.ValidateDXFDoc(filePath, ext);
            switch (overwriteDialogViewModel.OverwriteDialogResult)
            {
                case OverwriteDialogResult.Overwrite:
                    return new FileDialogResult(filePath, true, true);
                case OverwriteDialogResult.KeepBoth:
                    return new FileDialogResult(filePath, false, true);
                default:
                    return FileDialogResult.Cancelled;
            }


        }

        /// <summary>
        /// Only runs for `.DXF`, matching the uppercased extension. It lists each problem the
        /// validator returns under the validation message, one per line prefixed with `- `. It only
        /// informs and never cancels the selection.
        /// </summary>
        private void ValidateDXFDoc(string filePath, string ext)
        {
            
            if (ext.Equals(".DXF"))
            {
                var d = new Validations.Document(filePath);
                Dictionary<int, string> ret = d.ValidateDXFDoc();
                String msg = string.Empty;
                if (ret.Count > 0)
                {
                    msg = Matrix.Common.MLStrings.DXFValidationMsg;
                    foreach (string el in ret.Values)
                        msg += "\n" + "- " + el;                   
                    this.MessageDialog.OpenMessage(msg, Matrix.Common.MLStrings.FileNotSupportedMsg);                   
                }
            }          
        }


        /// <summary>
        /// Chooses the filter by the destination's relative path, ignoring case. Paths not listed
        /// fall back to an all-files filter. Image filters end in `;`, which through the check in
        /// `GetFile` lets any extension pass.
        /// </summary>
        private static string GetFilter(string directoryName)
        {
            if (string.Equals(directoryName, "Buttons", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(directoryName, "Devices", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(directoryName, "Labels", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(directoryName, "Images", StringComparison.OrdinalIgnoreCase))
            {		
                return string.Format(
                    "{0} (*.bmp, *.gif, *.jpg, *.png, *.wmf) |*.png;*.bmp;*.gif;*.jpg;*.wmf;",
                    "Image Files".Translate(6240));
            }
            if (string.Equals(directoryName, @"Backgrounds\Images", StringComparison.OrdinalIgnoreCase))
            {
                return string.Format(
                    "{0} (*.bmp, *.gif, *.jpg, *.png, *.wmf, *.emf, *.dxf) |*.png;*.bmp;*.gif;*.jpg;*.wmf;*.emf;*.dxf",
                    "Image Files".Translate(6240));
            }
            if (string.Equals(directoryName, "Documents", StringComparison.OrdinalIgnoreCase))
            {
                return string.Format(
                    "{0} (*.txt, *.rtf) | *.txt;*.rtf",
                    "Text Files".Translate(6239));
            }
            if (string.Equals(directoryName, "Sounds", StringComparison.OrdinalIgnoreCase))
            {
                return string.Format(
                    "{0} (*.wav) | *.wav",
                    "Audio Files".Translate(6411));
            }
            if (string.Equals(directoryName, "Videos", StringComparison.OrdinalIgnoreCase))
            {
                return string.Format(
                    "{0} (*.avi) | *.avi",
                    "Video Files".Translate(6242));
            }

            return string.Format(
                "{0} |*.*;", "File".Translate(2139));
        }

    }
}
