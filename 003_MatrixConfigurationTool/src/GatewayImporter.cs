using System;
using Matrix.Common;

namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// The gateway importer that ClientModule builds over the shared connection and the open
    /// system. Nothing in the program imports through it, so it connects no gateway.
    /// </summary>
    internal sealed class GatewayImporter : IDisposable
    {
        #region Constructor
        public GatewayImporter(ClientConnection clientConnection, IDataStore dataStore)
        {
            ClientConnection = clientConnection;
            DataStore = dataStore;
        }
        #endregion

        #region Instance Variables
        private ClientConnection ClientConnection { get; }
        private IDataStore DataStore { get; }
        #endregion

        #region Public Methods
        /// <summary>
        /// No gateway was connected; the connection itself belongs to the caller.
        /// </summary>
        public void Dispose()
        {
        }
        #endregion
    }
}
