/*
 * Describes the outcome of a file dialog: the chosen path, whether it should overwrite a
 * same-named file, and whether it is new to the destination. A null or empty path means cancelled.
 */
namespace Matrix.ConfigurationTool.ViewModels
{
    internal sealed class FileDialogResult
    {

        public FileDialogResult(string filePath, bool overwrite = false, bool isNew = true)
        {
            this.FilePath = filePath;
            this.Overwrite = overwrite;
            this.IsNew = isNew;
        }


        public static FileDialogResult Cancelled
        {
            // Each access builds a new instance with a null path and the default flags (not
            // overwrite, new).
            get { return new FileDialogResult(null); }
        }



        public string FilePath { get; }

        public bool Overwrite { get; }

        public bool IsNew { get; }



        public bool IsCancelled
        {
            get { return string.IsNullOrEmpty(this.FilePath); }
        }


    }


}
