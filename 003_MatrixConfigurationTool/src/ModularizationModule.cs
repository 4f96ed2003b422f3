/*
 * Creates the dialog service, event aggregator and view model locator used across the tool. The
 * dialog service takes DataModule's SystemFileLocator, so DataModule must be initialized first.
 */
using Matrix.Common;
using Matrix.Common.Ui;
using Prism.Events;

namespace Matrix.ConfigurationTool
{
    internal sealed class ModularizationModule : IModule
    {
        public ModularizationModule(DataModule data)
        {
            Data = data;
        }

        private DataModule Data { get; }

        public IDialogService DialogService { get; private set; }

        public IEventAggregator EventAggregator { get; private set; }

        public ViewModelLocator ViewModelLocator { get; private set; }

        public void Dispose()
        {
        }

        public void Initialize()
        {
            // SystemFileLocator is null until DataModule.Initialize has run.
            DialogService = new DialogService(Data.SystemFileLocator);
            EventAggregator = new EventAggregator();
            ViewModelLocator = new ViewModelLocator();
        }
    }
}
