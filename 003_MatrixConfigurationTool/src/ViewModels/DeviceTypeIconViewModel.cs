/*
 * Edits the icon file assigned to one device type and writes it back through
 * DeviceTypeIconDatabase. When the user changes the file, OnFileChanged asks whether existing
 * icons should take the new default and, on yes, calls UpdateIcons. RestoreDefault sets the file
 * with that prompt suppressed, and a bulk update follows only if the caller requests it.
 */
namespace Matrix.ConfigurationTool.ViewModels
{
    using Matrix.Common;
    using Prism.Mvvm;

    internal sealed class DeviceTypeIconViewModel : BindableBase
    {
        /// <summary>
        /// Set only while RestoreDefault assigns the file, so OnFileChanged can tell a restore from
        /// a user edit.
        /// </summary>
        private bool _isRestoringDefault;

        public DeviceTypeIconViewModel(
            DeviceTypeIconDatabase database,
            IPromptDialog dialog,
            FileViewModelFactory iconFileFactory,
            DbDeviceTypeIcon model)
        {
            Database = database;
            Dialog = dialog;
            Id = model.DeviceType;
            Name = model.DeviceTypeName;
            Category = model.DeviceTypeCategory;
            // The file view model calls OnFileChanged back when its value changes.
            File = iconFileFactory.Create(model.IconPath, OnFileChanged);
        }

        private DeviceTypeIconDatabase Database { get; }

        private IPromptDialog Dialog { get; }

        public int Id { get; }

        public string Name { get; }

        public int Category { get; }

        public FileViewModel File { get; }

        public void Save()
        {
            Database.Update(Id, File.FileName);
        }

        public void RestoreDefault(string filePath, bool applyToExisting)
        {
            // The flag is cleared right after the assignment, so only a change raised during this
            // one assignment skips the prompt.
            _isRestoringDefault = true;

            File.Value = filePath;

            _isRestoringDefault = false;

            if (applyToExisting)
            {
                Database.UpdateIcons(Id, File.FileName);
            }
        }

        private void OnFileChanged()
        {
            if (_isRestoringDefault)
            {
                return;
            }

            if (Dialog.YesNo("Do you want to replace existing icons with the new default?".Translate(10715), "", false))
            {
                Database.UpdateIcons(Id, File.FileName);
            }
        }
    }
}
