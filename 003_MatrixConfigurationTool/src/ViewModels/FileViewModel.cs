/*
 * Provides file-path settings that pick a file through `IFileDialog2` and bring it into a
 * `FileDestination`. The factory binds a destination, dialog and filter and turns a stored file
 * name into a full path. The icon variant resolves the name with the destination's icon path
 * lookup instead. When a pick is new, `Set` copies the file into the destination, either
 * overwriting or under a unique name, and stores the resulting path. A pick that already lives
 * there is stored as is. `Clear` resets the path to null.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using Matrix.Common;
using System.IO;

namespace Matrix.ConfigurationTool.ViewModels
{
    internal sealed class FileViewModelFactory
    {

        public FileViewModelFactory(FileDestination fileDestination, IFileDialog2 fileDialog, string filter = null)
        {
            this.FileDestination = fileDestination;
            this.FileDialog = fileDialog;
            this.Filter = filter;
        }


        private FileDestination FileDestination { get; }

        private IFileDialog2 FileDialog { get; }

        private string Filter { get; }


        public FileViewModel Create(string fileName, Action valueChanged = null)
        {
            return new FileViewModel(this.FileDestination.GetFilePath(fileName), this.FileDestination, this.FileDialog, this.Filter, valueChanged);
        }


    }


    /// <summary>
    /// Differs from `FileViewModel` only in resolving the initial name through `GetIconFilePath`
    /// rather than taking a ready path.
    /// </summary>
    internal sealed class IconFileViewModel : FileViewModel
    {

        public IconFileViewModel(string fileName, FileDestination fileDestination, IFileDialog2 fileDialog, string filter = null, Action valueChanged = null)
            : base(fileDestination.GetIconFilePath(fileName), fileDestination, fileDialog, filter, valueChanged)
        {

        }


    }


    internal class FileViewModel : ValueViewModel<string>
    {

        public FileViewModel(string filePath, FileDestination fileDestination, IFileDialog2 fileDialog, string filter = null, Action valueChanged = null)
            : base(filePath, valueChanged)
        {
            this.FileDialog = fileDialog;
            this.Filter = filter;
            this.FileDestination = fileDestination;

            this.SetCommand = new DelegateCommand(this.Set);
            this.ClearCommand = new DelegateCommand(this.Clear);


        }

        private FileDestination FileDestination { get; }

        private IFileDialog2 FileDialog { get; }

        private string Filter { get; }



        public ICommand SetCommand { get; }

        public ICommand ClearCommand { get; }



        /// <summary>
        /// Derived from `Value` on every read, so a property-changed notification for it is raised
        /// whenever the value changes.
        /// </summary>
        public string FileName
        {
            get { return Path.GetFileName(this.Value); }
        }


        public override bool IsDirty
        {
            // The comparison ignores case, so paths that differ only in letter case are not dirty.
            get { return this.Value.NullCompare(this.CommittedValue) != 0 || string.Compare(this.Value, this.CommittedValue, StringComparison.OrdinalIgnoreCase) != 0; }
        }


        protected override void OnValueChangedInternal()
        {
            this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.FileName)));
        }


        private void Set()
        {
            // Passes only the current file name so the dialog can prefill it. The dialog decides
            // the starting folder.
            var result = this.FileDialog.GetFile(this.FileDestination, Path.GetFileName(this.Value), this.Filter);
            if (!result.IsCancelled)
            {
                var filePath = result.FilePath;
                // Only new files are copied in. A file already in the destination is stored by its
                // chosen path without copying.
                if (!string.IsNullOrWhiteSpace(filePath) && result.IsNew)
                {
                    if (result.Overwrite)
                    {
                        filePath = this.FileDestination.OverwriteFile(filePath);
                    }
                    else
                    {
                        filePath = this.FileDestination.CopyFileUnique(filePath);
                    }
                }
                this.Value = filePath;
            }
        }


        private void Clear()
        {
            this.Value = null;
        }


    }


}
