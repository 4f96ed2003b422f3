/*
 * Wires node control into the workstation at initialisation. It builds a shared request action and
 * starts user-driven control activation only when the key permits it. It then registers a lazily
 * created control profiles pane and a menu item, both gated by one permission object.
 * Subscriptions that need cleanup go into Disposables and are released in reverse order by
 * Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Matrix.Common;

namespace Matrix.Workstation.NodeControl
{
    internal sealed class NodeControlModule : IModule, IDisposable
    {
        public NodeControlModule(ModularizationModule modularization, DataModule data, Matrix.Workstation.History.HistoryModule history, Matrix.Workstation.Client.ClientModule client, Matrix.Workstation.Users.UserModule user)
        {
            Modularization = modularization;
            Data = data;
            History = history;
            Client = client;
            User = user;
        }

        private ICollection<IDisposable> Disposables { get; } = new List<IDisposable>();

        private ModularizationModule Modularization { get; }

        private DataModule Data { get; }

        private Matrix.Workstation.History.HistoryModule History { get; }

        private Matrix.Workstation.Client.ClientModule Client { get; }

        private Matrix.Workstation.Users.UserModule User { get; }

        void IModule.Initialize()
        {
            var requestControl = NodeControlRequestAction.Create(Client.ClientTransport, History.CommandLogger, User.UserLoginService);

            // Checked once at initialisation, so a later licence change neither starts nor stops
            // the activator.
            if (Data.KeyPermissions.CanUlControl)
            {
                Disposables.Add(UserNodeControlActivator.Initialize(Modularization.EventAggregator.GetEvent<Users.UserChangedEvent>(), requestControl));
            }

            var controlProfilesPermission = new ControlProfilesViewPermission(Data.SystemConfiguration, Data.WorkstationData, User.UserLoginService, Data.KeyPermissions, Modularization.EventAggregator.GetEvent<KeyPermissionsChangedEvent>());

            // The pane and its view model are created on first request only, then reused through
            // the Lazy.
            Lazy<ControlProfilesPane> paneLoader = new Lazy<ControlProfilesPane>(() =>
                new ControlProfilesPane(new ControlProfilesPaneViewModel(controlProfilesPermission, Data.MatrixDataCache, requestControl, Modularization.EventAggregator.GetEvent<NodeUpdateEvent>())));

            // This key is the one ControlProfilesMenuItem opens.
            Modularization.ContentPaneCatalog.Add("ControlProfiles", paneLoader);

            Modularization.ViewModelLocator.Register(new ControlProfilesMenuItem(Modularization.ModularView, controlProfilesPermission));
        }

        public void Dispose()
        {
            // Disposes in the opposite order of registration.
            Disposables?.Reverse()
               .ForEach(disposable => disposable.Dispose());
        }
    }
}
