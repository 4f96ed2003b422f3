using System.IO;
using System.Windows.Input;
using Matrix.Common;
using Matrix.ConfigurationTool.ViewModels;

namespace Matrix.ConfigurationTool.DatabaseEditor
{
    /// <summary>
    /// The name of a file of the system's folder for its kind. Browsing copies a new file into that
    /// folder. Clearing removes the file unless it is required.
    /// </summary>
    internal sealed class FileValueViewModel : PropertyValueViewModel<string>
    {
        public FileValueViewModel(string value, FileDestination fileDestination, IFileDialog2 fileDialog, bool isRequired = true)
            : base(value)
        {
            FileDestination = fileDestination;
            FileDialog = fileDialog;
            IsRequired = isRequired;
            BrowseCommand = new DelegateCommand(Browse);
        }

        private FileDestination FileDestination { get; }

        private IFileDialog2 FileDialog { get; }

        private bool IsRequired { get; }

        public ICommand BrowseCommand { get; }

        public override bool ClearValue() => !IsRequired && SetValue(null);

        protected override bool TryConvert(object value, out string result)
        {
            result = string.IsNullOrEmpty(value as string) ? null : (string)value;
            return (value == null || value is string) && (result != null || !IsRequired);
        }

        /// <summary>
        /// As FileViewModel: a file that is new to the folder is copied in, replacing one of the same
        /// name or under a unique name.
        /// </summary>
        private void Browse()
        {
            var result = FileDialog.GetFile(FileDestination, Value);
            if (result.IsCancelled)
            {
                return;
            }

            var filePath = result.FilePath;
            if (result.IsNew)
            {
                filePath = result.Overwrite ? FileDestination.OverwriteFile(filePath) : FileDestination.CopyFileUnique(filePath);
            }

            SetValue(Path.GetFileName(filePath));
        }
    }
}
