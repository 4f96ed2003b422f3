/*
 * Runs a remote import on an STA thread. It keeps the client connection alive, then restarts the
 * application with a callback that builds a remote importer for the transport, imports through the
 * system importer, and releases the keep-alive.
 */
using Matrix.Common;
using Matrix.Workstation.Client;

namespace Matrix.Workstation.DataImport
{
    internal sealed class WorkstationRemoteImporter
    {
        public WorkstationRemoteImporter(
            SystemImporter systemImporter,
            ClientTransport client,
            RemoteFileImporterFactory remoteFileImporterFactory)
        {
            SystemImporter = systemImporter;
            Client = client;
            RemoteFileImporterFactory = remoteFileImporterFactory;
        }

        private RemoteFileImporterFactory RemoteFileImporterFactory { get; }
        private ClientTransport Client { get; }
        private SystemImporter SystemImporter { get; }

        public void Import(FileTransport fileTransport)
        {
            TaskHelpers.RunSta(
                () =>
                {
                    // Taken before the restart, so the connection is held across it until the
                    // import returns.
                    var clientDisposal = Client.KeepAlive();
                    AppExecution.Current.Restart(() =>
                   {
                       var fileImporter = RemoteFileImporterFactory.Create(fileTransport);
                       SystemImporter.Import(fileImporter);
                       clientDisposal.Dispose();
                   });
                });
        }
    }
}
