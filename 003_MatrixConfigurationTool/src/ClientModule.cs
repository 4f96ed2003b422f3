/*
 * Sets up the client connection and a gateway importer that uses the data module's store, and
 * releases both on disposal.
 */
using JetBrains.Annotations;
using Matrix.Common;

namespace Matrix.ConfigurationTool
{
    internal sealed class ClientModule : IModule
    {
        public ClientModule(DataModule data)
        {
            Data = data;
        }

        [NotNull] private DataModule Data { get; }
        [CanBeNull] private ClientConnection ClientConnection { get; set; }
        /// <summary>
        /// Stays null until Initialize runs.
        /// </summary>
        [CanBeNull] public GatewayImporter GatewayImporter { get; private set; }

        public void Initialize()
        {
            ClientConnection = new ClientConnection();
            GatewayImporter = new GatewayImporter(ClientConnection, Data.DataStore);
        }

        public void Dispose()
        {
            // The importer is disposed before the connection it was given, and each
            // null-conditional call covers a module that was never initialized.
            GatewayImporter?.Dispose();
            ClientConnection?.Dispose();
        }
    }
}
