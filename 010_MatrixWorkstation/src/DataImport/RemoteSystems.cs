/*
 * Converts the client's ImportRequested event into an observable and passes each FileTransport to
 * the import action. Disposing the result detaches the handler. The factory builds a new
 * RemoteSystemImporter for each transport over one shared file system.
 */
using System;
using System.Reactive.Linq;
using Matrix.Common;
using Matrix.Workstation.Client;

namespace Matrix.Workstation.DataImport
{
    internal static class RemoteSystems
    {
        public static IDisposable MonitorExports(IClientController client, Action<FileTransport> importRemote)
        {
            return Observable.FromEventPattern<FileTransport>(h => client.ImportRequested += h, h => client.ImportRequested -= h)
                .Select(e => e.EventArgs)
                .Subscribe(importRemote);
        }
    }

    internal sealed class RemoteFileImporterFactory
    {
        public RemoteFileImporterFactory(IMatrixFileSystem fileSystem)
        {
            FileSystem = fileSystem;
        }

        private IMatrixFileSystem FileSystem { get; }

        public ISystemImporter Create(FileTransport fileTransport)
        {
            return new RemoteSystemImporter(FileSystem, fileTransport);
        }
    }
}
