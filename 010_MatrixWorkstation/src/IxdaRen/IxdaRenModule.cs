/*
 * Adds the IxdaRen explorer to the workstation when the module is initialised. It builds one
 * command accessor from the data and user modules. It hands that accessor, with the cache, dialog
 * service, client transport, login service and command logger, to a pane factory. It then
 * registers the factory in the content pane catalog, so every explorer pane comes from this one
 * factory.
 */
using System;
using Matrix.Common;
using Matrix.Workstation.Client;
using Matrix.Workstation.Commands;
using Matrix.Workstation.History;
using Matrix.Workstation.Users;

namespace Matrix.Workstation.IxdaRen
{
    internal sealed class IxdaRenModule : IModule, IDisposable
    {
        public IxdaRenModule(ModularizationModule modularization, DataModule data, HistoryModule history, ClientModule client, UserModule user)
        {
            Modularization = modularization;
            Data = data;
            History = history;
            Client = client;
            User = user;
        }

        private ModularizationModule Modularization { get; }
        private DataModule Data { get; }
        private HistoryModule History { get; }
        private ClientModule Client { get; }
        private UserModule User { get; }
        void IModule.Initialize()
        {
            var commandAccessor = new IxdaRenCommandAccessor(new CommandFileLocator(Data.MatrixFileSystem, Data.MstStatDb), new CommandPermissions(Data.MatrixDataCache, User.UserLoginService, Data.KeyPermissions));
            var contentPaneFactory = new IxdaRenExplorerContentPaneFactory(Data.MatrixDataCache, Modularization.DialogService, Client.ClientTransport, commandAccessor, User.UserLoginService,
                                                   History.CommandLogger, new IxdaRenExplorerViewPermission(User.UserLoginService));
            // The key pattern ends in _{0}, and the factory takes whatever follows the first
            // underscore as the node id.
            Modularization.ContentPaneCatalog.Add("IxdaRenExplorer_{0}", contentPaneFactory);
        }

        public void Dispose()
        {
        }
    }
}
