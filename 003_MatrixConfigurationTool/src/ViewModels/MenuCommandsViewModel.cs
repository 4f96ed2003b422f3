/*
 * Holds the main window's menu commands. Open, Save and Merge arrive ready-made, while each editor
 * entry is a WindowCommand whose factory builds the window and its view model only when the entry
 * is chosen. Exit runs the save prompt first and announces closing through the event aggregator.
 * Every entry except Exit is typed as a MenuCommand, so the menu can bind to its IsVisible.
 */
using System.Windows.Input;
using Matrix.Common;
using Matrix.ConfigurationTool.DatabaseEditor;
using Matrix.ConfigurationTool.Views;
using Prism.Events;

namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    /// The commands of the main window's menu.
    /// </summary>
    internal sealed class MenuCommandsViewModel
    {
        /// <summary>
        /// The lambdas below capture the constructor's arguments, so each window is built from the
        /// same data store, locator and aggregator that were passed in here.
        /// </summary>
        public MenuCommandsViewModel(OpenCommand openCommand, SaveCommand saveCommand, MergeCommand mergeCommand, IDialogService dialogService, IEventAggregator eventAggregator, SystemFileLocator fileLocator, IDataStore dataStore, IMatrixFileSystem fileSystem)
        {
            OpenCommand = openCommand;
            SaveCommand = saveCommand;
            MergeCommand = mergeCommand;

            // Each window gets a new view model over the system open when the entry is chosen.
            ChemicalsCommand = new WindowCommand(dialogService, () => new ChemicalsWindow(new ChemicalsViewModel(dialogService, dataStore, fileLocator)));
            SignsCommand = new WindowCommand(dialogService, () => new SignsWindow(new SignsViewModel(dialogService, dataStore)));
            // The macros editor also gets the plug-in file of the data store and the
            // MacrosChangedEvent, so subscribers elsewhere can learn of macro changes.
            MacrosCommand = new WindowCommand(dialogService, () => new MacrosWindow(new MacrosViewModel(dataStore, dialogService, dataStore.PluginFile, eventAggregator.GetEvent<MacrosChangedEvent>())));
            ControlProfilesCommand = new WindowCommand(dialogService, () => new ControlProfilesWindow(new ControlProfilesViewModel(dialogService, dataStore)));
            MonitoringProfilesCommand = new WindowCommand(dialogService, () => new MonitoringProfilesWindow(new MonitoringProfilesViewModel(dialogService, dataStore)));
            AudioGroupsCommand = new WindowCommand(dialogService, () => new AudioGroupsWindow(new AudioGroupsViewModel(dataStore, dialogService, eventAggregator.GetEvent<AudioGroupsChangedEvent>())));
            DvcInputsCommand = new WindowCommand(dialogService, () => new DvcInputsWindow(new DvcInputsViewModel(dataStore, dialogService)));
            // The networks editor takes the whole aggregator, since it publishes its own
            // begin-edit and end-edit events.
            NetworksCommand = new WindowCommand(dialogService, () => new NetworksWindow(new NetworksViewModel(dataStore, dialogService, eventAggregator)));
            // The database editor works on the file system and the MstStatDb of the data store,
            // and uses the dialog service's file dialog.
            DatabaseEditorCommand = new WindowCommand(dialogService, () => new DatabaseEditorWindow(new DatabaseEditorViewModel(fileSystem, dataStore.MstStatDb, fileLocator, dialogService.FileDialog)));

            // Cancel on the save prompt keeps the program open; Yes has saved and No discards.
            ExitCommand = new DelegateCommand(() =>
            {
                // Closing is only announced here; the subscribers of ApplicationClosingEvent do
                // the actual shutdown.
                if (dialogService.AskForSaveChanges(eventAggregator, fileLocator.IsLiveSystem).HasValue)
                {
                    eventAggregator.GetEvent<ApplicationClosingEvent>().Publish();
                }
            });
        }

        public MenuCommand OpenCommand { get; }

        public MenuCommand SaveCommand { get; }

        public MenuCommand MergeCommand { get; }

        public MenuCommand ChemicalsCommand { get; }

        public MenuCommand SignsCommand { get; }

        public MenuCommand MacrosCommand { get; }

        public MenuCommand ControlProfilesCommand { get; }

        public MenuCommand MonitoringProfilesCommand { get; }

        public MenuCommand AudioGroupsCommand { get; }

        public MenuCommand DvcInputsCommand { get; }

        public MenuCommand NetworksCommand { get; }

        public MenuCommand DatabaseEditorCommand { get; }

        /// <summary>
        /// Exit is a plain ICommand, so unlike the entries above it has no IsVisible to bind.
        /// </summary>
        public ICommand ExitCommand { get; }
    }
}
