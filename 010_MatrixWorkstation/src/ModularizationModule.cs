/*
 * Creates the workstation's shared UI services: an event aggregator, pane catalog, view model
 * locator, key command catalog, modular view and dialog service, plus an interprocess channel
 * named after the workstation app type. All properties stay null until Initialize runs, and that
 * method can be reached only through the IModule interface. Dispose releases only the channel.
 */
using System;
using Matrix.Common;
using Matrix.Common.Interop;
using Matrix.Common.Ui;
using Matrix.Common.Ui.ViewModels;
using Matrix.Workstation.Views;

namespace Matrix.Workstation
{
    internal sealed class ModularizationModule : IModule, IDisposable
    {
        public IEventAggregator EventAggregator { get; private set; }

        public ContentPaneCatalog ContentPaneCatalog { get; private set; }

        public ViewModelLocator ViewModelLocator { get; private set; }

        public KeyCommandCatalog KeyCommandCatalog { get; private set; }

        public ModularView ModularView { get; private set; }

        public IDialogService DialogService { get; private set; }

        public MatrixProcessChannel MatrixProcessChannel { get; private set; }

        public MatrixProcessChannelMessageHandler MatrixProcessChannelMessageHandler { get; private set; }

        void IModule.Initialize()
        {
            EventAggregator = new EventAggregator();
            ContentPaneCatalog = new ContentPaneCatalog();
            ViewModelLocator = new ViewModelLocator();
            KeyCommandCatalog = new KeyCommandCatalog();
            // Must follow the catalog's creation, because the view takes it as a constructor
            // argument.
            ModularView = new ModularView(ContentPaneCatalog);
            DialogService = new DialogService();
            // The handler is created before the channel because the channel receives it at
            // construction.
            MatrixProcessChannelMessageHandler = new MatrixProcessChannelMessageHandler();
            MatrixProcessChannel = new MatrixProcessChannel(LdcSharedKernel.AppType.Workstation.ToString(), MatrixProcessChannelMessageHandler);
        }

        public void Dispose()
        {
            // The null check lets Dispose run safely even if Initialize never did.
            MatrixProcessChannel?.Dispose();
        }
    }
}
