/*
 * Builds the menu's open, save and merge commands from services held by the data, modularization
 * and data-initialization modules, and registers one view model holding them with the view model
 * locator. The modules' members are read only when Initialize runs, not in the constructor, so
 * they must be ready by then.
 */
using Matrix.Common;
using Matrix.ConfigurationTool.ViewModels;

namespace Matrix.ConfigurationTool.Modularization.Menu
{
    /// <summary>
    /// Creates the menu's commands and registers them with the view model locator, from which the
    /// main window's menu takes them.
    /// </summary>
    internal sealed class MenuModule : IModule
    {
        public MenuModule(DataModule data, ModularizationModule modularization, DataInitializationModule dataInitialization)
        {
            Data = data;
            Modularization = modularization;
            DataInitialization = dataInitialization;
        }

        private DataModule Data { get; }

        private ModularizationModule Modularization { get; }

        private DataInitializationModule DataInitialization { get; }

        public void Initialize()
        {
            var events = Modularization.EventAggregator;
            var dialogs = Modularization.DialogService;

            // The open and merge commands share one dialog service and event aggregator with the
            // view model itself. Only the open command takes the data loader and the two system
            // importers, and only the merge command takes the hardware key.
            Modularization.ViewModelLocator.Register(new MenuCommandsViewModel(
                new OpenCommand(Data.MatrixFileSystem, dialogs, events, Data.SystemFileLocator, Data.DataStore, DataInitialization.DataLoader, DataInitialization.LocalSystemImporter, DataInitialization.RemoteSytemImporter),
                new SaveCommand(events, Data.SystemFileLocator),
                new MergeCommand(Data.MatrixFileSystem, dialogs, events, Data.SystemFileLocator, Data.DataStore, Data.HardwareKey),
                dialogs, events, Data.SystemFileLocator, Data.DataStore, Data.MatrixFileSystem));
        }

        public void Dispose()
        {
        }
    }
}
