/*
 * Builds the NFN audio objects when the module initializes and, if the system configuration allows
 * NFN gateways, adds the emergency and general audio group panes and their menu items. Creation
 * follows a fixed order (client, client service, audio player, audio system, then paging service
 * factory), because each object is passed into the ones after it. The paging dialog launcher then
 * needs the system, the client service and a window factory. Dispose releases the system, player,
 * microphone subscription and client service, and its null checks let it run even if Initialize
 * never did.
 */
using System;
using System.Windows;
using Matrix.Common;
using Matrix.Workstation.Client;
using Matrix.Workstation.Panes;
using Matrix.Workstation.PCMonitor;
using Matrix.Workstation.Users;
using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation
{
    internal sealed class NfnAudioModule : IModule
    {
        public NfnAudioModule(ModularizationModule modularization, DataModule data, ClientModule client, UserModule user)
        {
            Modularization = modularization;
            Data = data;
            Client = client;
            User = user;
        }

        private ModularizationModule Modularization { get; }
        private DataModule Data { get; }
        private ClientModule Client { get; }
        private UserModule User { get; }
        /// <summary>
        /// These are set during Initialize and stay null before it.
        /// </summary>
        public NfnAudioClientAudioPlayer NfnAudioClientAudioPlayer { get; private set; }
        public NfnAudioSystem NfnAudioSystem { get; private set; }
        public NfnAudioPagingDialogLauncher NfnAudioPagingDialogLauncher { get; private set; }
        private NfnAudioClient NfnAudioClient { get; set; }
        private NfnAudioClientService NfnAudioClientService { get; set; }
        private NfnAudioPagingServiceFactory NfnAudioPagingServiceFactory { get; set; }
        private IDisposable MicrophoneMonitorSubscription { get; set; }

        void IModule.Initialize()
        {
            NfnAudioClient = new NfnAudioClient();

            NfnAudioClientService = new NfnAudioClientService(NfnAudioClient, Data.KeyPermissions);
            NfnAudioClientAudioPlayer = new NfnAudioClientAudioPlayer(NfnAudioClientService);
            NfnAudioSystem = new NfnAudioSystem(Data.MatrixDataCache, Data.SystemConfiguration, Modularization.EventAggregator, Data.KeyPermissions);
            NfnAudioPagingServiceFactory = new NfnAudioPagingServiceFactory(Data.MatrixDataCache, NfnAudioSystem, Data.MatrixFileSystem, NfnAudioClientAudioPlayer, Data.WorkstationData);

            // The microphone monitor runs only when the key permissions allow UL audio paging; its
            // subscription is kept until Dispose, and without the permission the property stays
            // null.
            if (Data.KeyPermissions.CanUlAudioPage)
            {
                MicrophoneMonitorSubscription = MicrophoneMonitor.Run(NfnAudioClientService,
                    Client.ClientLocalEventCache);
            }

            NfnAudioPagingDialogLauncher = new NfnAudioPagingDialogLauncher(Modularization.DialogService, NfnAudioSystem, NfnAudioClientService, User.UserLoginService, new NfnAudioPagingWindowFactory(NfnAudioSystem, NfnAudioClient, NfnAudioPagingServiceFactory), Data.KeyPermissions);

            if (Data.SystemConfiguration.AllowNfnGateway)
            {
                // Each permission object listens to KeyPermissionsChangedEvent and is shared by
                // its pane's view model and its menu item, so both follow the same permission
                // state.
                EmergencyAudioViewPermission emergencyPermission = new EmergencyAudioViewPermission(User.UserLoginService, Data.KeyPermissions, Modularization.EventAggregator.GetEvent<KeyPermissionsChangedEvent>());
                GeneralAudioViewPermission generalPermission = new GeneralAudioViewPermission(User.UserLoginService, Data.KeyPermissions, Modularization.EventAggregator.GetEvent<KeyPermissionsChangedEvent>());

                // The panes are wrapped in Lazy, so they are built only when first taken from the
                // catalog; by then NfnAudioSystem and the launcher they capture are already set.
                Lazy<EmergencyAudioGroupsPane> emergencyLazy = new Lazy<EmergencyAudioGroupsPane>(() =>
                    new EmergencyAudioGroupsPane(new NfnAudioGroupsViewModel(NfnAudioSystem, NfnAudioPagingDialogLauncher, emergencyPermission)));
                Lazy<GeneralAudioGroupsPane> generalLazy = new Lazy<GeneralAudioGroupsPane>(() =>
                    new GeneralAudioGroupsPane(new NfnGeneralAudioGroupsViewModel(NfnAudioSystem, NfnAudioPagingDialogLauncher, generalPermission)));

                // Panes are registered under these string keys, and any code that looks the panes
                // up in the content pane catalog must use the same keys.
                Modularization.ContentPaneCatalog.Add("EmergencyAudioGroups", emergencyLazy);
                Modularization.ContentPaneCatalog.Add("GeneralAudioGroups", generalLazy);

                Modularization.ViewModelLocator.Register(new EmergencyAudioGroupsMenuItem(Modularization.ModularView, emergencyPermission, Data.KeyPermissions, Modularization.DialogService));
                Modularization.ViewModelLocator.Register(new GeneralAudioGroupsMenuItem(Modularization.ModularView, generalPermission, Data.KeyPermissions, Modularization.DialogService));
            }
        }

        public void Dispose()
        {
            // The player and the microphone subscription both use the client service, so they are
            // released before the service itself.
            NfnAudioSystem?.Dispose();
            NfnAudioClientAudioPlayer?.Dispose();
            MicrophoneMonitorSubscription?.Dispose();
            NfnAudioClientService?.Dispose();
        }
    }
}
