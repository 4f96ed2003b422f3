/*
 * Builds the main window from services that other modules expose, then shows it. It reads their
 * properties inside Initialize, so those modules must already be initialized when this one is.
 */
using Matrix.Common;
using Matrix.ConfigurationTool.ViewModels;

namespace Matrix.ConfigurationTool
{
    internal sealed class ConfigurationToolCoreModule : IModule
    {
        public ConfigurationToolCoreModule(DataModule data, ModularizationModule modularization, DataInitializationModule dataInitialization, ClientModule client)
        {
            Data = data;
            Modularization = modularization;
            DataInitialization = dataInitialization;
            Client = client;
        }

        private DataModule Data { get; }

        private ModularizationModule Modularization { get; }

        private DataInitializationModule DataInitialization { get; }

        private ClientModule Client { get; }

        public void Initialize()
        {
            // DataModule, ModularizationModule and the other modules set these properties only in
            // their own Initialize. If this module were loaded before them, null services would
            // reach the view model.
            var window = new ConfigurationToolWindow(new ConfigurationToolWindowViewModel(Data.DataStore, Data.MatrixFileSystem, Data.HardwareKey, Modularization.DialogService, Modularization.EventAggregator, Data.SystemFileLocator, DataInitialization.SystemSavingService, Client.GatewayImporter));
            // The menu takes the commands that MenuModule registered.
            window.Menu.DataContext = Modularization.ViewModelLocator.Get<MenuCommandsViewModel>();
            window.Show();
        }

        /// <summary>
        /// Nothing is held to release, because the window is not kept in a field.
        /// </summary>
        public void Dispose()
        {
            
        }
    }
}
