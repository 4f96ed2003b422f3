/*
 * Creates explorer panes on demand for the content pane catalog. The key is turned into a node id
 * and the node is looked up in the data cache. A transport is then built for that node from the
 * shared client transport, command accessor, login service and logger. The pane's view model gets
 * that transport together with the dialog service and the view permission.
 */
using Infragistics.Windows.DockManager;

using Matrix.Workstation.Client;
using Matrix.Workstation.History;
using Matrix.Workstation.Users;

namespace Matrix.Workstation.IxdaRen
{
    /// <summary>
    /// Builds an explorer pane for a key of the form "IxdaRenExplorer_&lt;node id&gt;", giving
    /// each pane its own transport bound to that device.
    /// </summary>
    internal sealed class IxdaRenExplorerContentPaneFactory : IContentPaneFactory
    {
        public IxdaRenExplorerContentPaneFactory(IMatrixDataCache matrixDataCache,
            IDialogService dialogService,
            ClientTransport clientTransport,
            IxdaRenCommandAccessor ixdaRenCommandAccessor,
            IUserLoginService userLoginService,
            CommandLogger commandLogger,
            IxdaRenExplorerViewPermission viewPermission)
        {
            MatrixDataCache = matrixDataCache;
            DialogService = dialogService;
            ClientTransport = clientTransport;
            IxdaRenCommandAccessor = ixdaRenCommandAccessor;
            UserLoginService = userLoginService;
            CommandLogger = commandLogger;
            ViewPermission = viewPermission;
        }

        private IMatrixDataCache MatrixDataCache { get; }
        private IDialogService DialogService { get; }
        private ClientTransport ClientTransport { get; }
        private IxdaRenCommandAccessor IxdaRenCommandAccessor { get; }
        private IUserLoginService UserLoginService { get; }
        private CommandLogger CommandLogger { get; }
        private IxdaRenExplorerViewPermission ViewPermission { get; }
        public ContentPane Create(string key)
        {
            // Everything after the first underscore is the id, so "IxdaRenExplorer_42" gives "42".
            // For a key with no underscore, IndexOf returns -1, so the whole key is used as the
            // id.
            var id = key.Substring(key.IndexOf('_') + 1);
            var device = MatrixDataCache.GetNode(id);
            // An id the cache does not know yields no pane, and the method returns null.
            if(device == null)
            {
                return null;
            }

            var transport = new IxdaRenTransport(ClientTransport, IxdaRenCommandAccessor, UserLoginService,
                                                      CommandLogger, device);

            return new IxdaRenExplorerPane(new IxdaRenExplorerPaneViewModel(DialogService, transport, ViewPermission));
        }
    }
}
