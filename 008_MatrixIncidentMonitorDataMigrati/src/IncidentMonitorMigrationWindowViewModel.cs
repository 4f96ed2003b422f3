/*
 * View model for the migration window. The directory text starts as a translated placeholder, and
 * SelectDirectory replaces it with the folder the dialog returns or keeps it when the dialog is
 * cancelled. Import is enabled only while the text names an existing folder, and the setter
 * re-checks this whenever the value changes. Import runs the migrator on the folder and shows a
 * message only when an error message comes back. CloseCommand raises Exit for the view to handle.
 */
using System;
using System.IO;
using Matrix.Common;
using DelegateCommand = Prism.Commands.DelegateCommand;
using Prism.Mvvm;

namespace Matrix.IncidentMonitorDataMigration
{
    internal sealed class IncidentMonitorMigrationWindowViewModel : BindableBase
    {
        private string _incidentMonitorDirectory;

        public IncidentMonitorMigrationWindowViewModel(DialogService dialogService)
        {
            DialogService = dialogService;
            _incidentMonitorDirectory = "<Select Directory>".Translate(10732);

            CloseCommand = new DelegateCommand(() =>
            {
                Exit?.Invoke(this, EventArgs.Empty);
            });

            ImportCommand = new DelegateCommand(Import, () => Directory.Exists(_incidentMonitorDirectory));

            SelectDirectoryCommand = new DelegateCommand(SelectDirectory);
        }

        public event EventHandler Exit;

        private DialogService DialogService { get; }

        #region Close

        public System.Windows.Input.ICommand CloseCommand { get; }

        #endregion

        public System.Windows.Input.ICommand SelectDirectoryCommand { get; }

        public DelegateCommand ImportCommand { get; }

        public string IncidentMonitorDirectory
        {
            get { return _incidentMonitorDirectory; }

            set
            {
                // SetProperty returns false when the value is unchanged, so no notification or
                // re-check happens then.
                if (SetProperty(ref _incidentMonitorDirectory, value))
                {
                    ImportCommand.RaiseCanExecuteChanged();
                }
            }
        }

        private void SelectDirectory()
        {
            IncidentMonitorDirectory = DialogService.GetImportDirectory() ?? _incidentMonitorDirectory;
        }

        private void Import()
        {
            var migrator = new IncidentMonitorDataMigrator(new MatrixFileSystem());
            var result = migrator.Import(IncidentMonitorDirectory);
            if (!string.IsNullOrWhiteSpace(result.ErrorMessage))
            {
                DialogService.ShowResult(result.ErrorMessage);
            }
        }
    }
}
