/*
 * Collects a database path for import. Browse fills it from a picker, and Submit raises Close only
 * after checking that the file exists. Cancel clears the path and then raises Close, so whoever
 * handles Close reads DatabaseLocation to learn the result.
 */
using System;
using System.Windows.Input;
using Matrix.Common;
using Prism.Mvvm;

namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    /// Lets the user locate a system database to import. DatabaseLocation is null when the window
    /// was cancelled.
    /// </summary>
    internal sealed class DataImportWindowViewModel : BindableBase
    {
        private string _databaseLocation;

        public DataImportWindowViewModel(IDialogService dialogService, IMatrixFileSystem fileSystem)
        {
            DialogService = dialogService;
            FileSystem = fileSystem;
            BrowseCommand = new DelegateCommand(Browse);
            SubmitCommand = new DelegateCommand(Submit);
            CloseCommand = new DelegateCommand(Cancel);
        }

        public event EventHandler Close;

        private IDialogService DialogService { get; }

        private IMatrixFileSystem FileSystem { get; }

        public string DatabaseLocation
        {
            get => _databaseLocation;
            set => SetProperty(ref _databaseLocation, value);
        }

        public ICommand BrowseCommand { get; }

        public ICommand SubmitCommand { get; }

        public ICommand CloseCommand { get; }

        private void Browse()
        {
            // A null from the picker keeps the earlier path rather than clearing it.
            DatabaseLocation = DialogService.GetMatrixDatabase() ?? DatabaseLocation;
        }

        /// <summary>
        /// Closes only on a database that exists.
        /// </summary>
        private void Submit()
        {
            // The blank check comes first, so FileExists is never called with a null or whitespace
            // path.
            if (string.IsNullOrWhiteSpace(DatabaseLocation) || !FileSystem.FileExists(DatabaseLocation))
            {
                DialogService.OpenMessage("The system database could not be found.".Translate(6351));
                return;
            }

            // The path stays set when Close fires, so the listener can read it.
            Close?.Invoke(this, EventArgs.Empty);
        }

        private void Cancel()
        {
            // This is cleared before Close fires, so a listener reading the path then already gets
            // null.
            DatabaseLocation = null;
            Close?.Invoke(this, EventArgs.Empty);
        }
    }
}
