/*
 * Registers a lazily created NFN explorer pane under the "NfnExplorer" key of the content-pane
 * catalog. The constructor only stores the other modules. Initialize takes the properties service
 * from the client transport and wires the pane's view model from services of those modules, so
 * NfnPropertiesService and NfnExplorerPaneViewModel stay null until it runs. Dispose disposes that
 * service.
 */
using System;
using Matrix.Common;
using Matrix.Workstation.History;
using Matrix.Workstation.ViewModels;
using Matrix.Workstation.Views;

namespace Matrix.Workstation
{
    internal sealed class NfnExplorerModule : IModule, IDisposable
    {
        public NfnExplorerModule(
            ModularizationModule modularization,
            DataModule data,
            HistoryModule history,
            Client.ClientModule client,
            Users.UserModule user,
            AdviseEvents.AdviseEventModule adviseEvent)
        {
            Modularization = modularization;
            Data = data;
            History = history;
            Client = client;
            User = user;
            AdviseEvent = adviseEvent;
        }

        private ModularizationModule Modularization { get; }

        private DataModule Data { get; }

        private HistoryModule History { get; }

        private Client.ClientModule Client { get; }

        private Users.UserModule User { get; }

        private AdviseEvents.AdviseEventModule AdviseEvent { get; }

        void IModule.Initialize()
        {
            NfnPropertiesService = Client.ClientTransport.NfnPropertiesService;

            // One permission object is created per initialization and handed to the view model.
            NfnExplorerViewPermission viewPermission = new NfnExplorerViewPermission(User.UserLoginService);

            NfnExplorerPaneViewModel = new Lazy<NfnExplorerPaneViewModel>(() =>
            {
                return new NfnExplorerPaneViewModel(
                    NfnPropertiesService,
                    Modularization.DialogService,
                    User.UserLoginService,
                    AdviseEvent.AdviseEventsRepository,
                    Modularization.EventAggregator,
                    Data.MatrixDataCache,
                    History.CommandLogger,
                    viewPermission,
                    Data.KeyPermissions);
            });

            // Building the pane forces the view model, so both are created on the first request
            // for the pane and reused afterwards.
            var nfnExplorerPane = new Lazy<NfnExplorerPane>(() => new NfnExplorerPane(NfnExplorerPaneViewModel.Value));

            Modularization.ContentPaneCatalog.Add("NfnExplorer", nfnExplorerPane);
        }

        public Lazy<NfnExplorerPaneViewModel> NfnExplorerPaneViewModel { get; private set; }

        public NfnPropertiesService NfnPropertiesService { get; private set; }

        public void Dispose()
        {
            // The null check covers disposal before Initialize has run.
            NfnPropertiesService?.Dispose();
        }
    }
}
