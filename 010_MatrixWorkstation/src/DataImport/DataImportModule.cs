/*
 * Wires up data import when the module initializes. It builds one shared status reporter, a system
 * importer, a configuration system importer and a remote importer. Once the application first
 * reports that it is loaded, it starts watching the configuration system files and remote export
 * requests. A configuration change restarts the application with a callback that runs the
 * configuration import under the system importer. Remote requests and the menu item both go
 * through the workstation remote importer. Dispose tears down the two watchers in reverse order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Matrix.Common;
using Matrix.Workstation.Client;
using Matrix.Workstation.Users;

namespace Matrix.Workstation.DataImport
{
    /// <summary>
    /// Provides functionality that imports data into the workstation
    /// </summary>
    internal sealed class DataImportModule : IModule, IDisposable
    {
        public DataImportModule(
            DataModule data,
            ModularizationModule modularization,
            UserModule user,
            Client.ClientModule client)
        {
            Data = data;
            Modularization = modularization;
            User = user;
            Client = client;
        }

        private DataModule Data { get; }
        private ModularizationModule Modularization { get; }
        private UserModule User { get; }
        private Client.ClientModule Client { get; }
        private IEnumerable<IDisposable> Subscriptions { get; set; }

        void IModule.Initialize()
        {
            var dispatcher = new Common.Ui.DispatcherWrapper();
            // Each Create opens a new MatrixDb on the live database path, so every import gets its
            // own instance, which the importer disposes.
            var matrixDbFactory = new Factory<IMatrixDB>(() =>
                new MatrixDb(Data.MatrixFileSystem.LiveSystem.MatrixDbFile));
            var importStatusReporter = new ImportStatusReporter();
            var systemImporter = new SystemImporter(Data.MatrixSystemMutex, importStatusReporter);
            var configurationSystemImporter = new ConfigurationSystemImporter(
            Data.ConfigurationSystemMutex, Data.MatrixFileSystem, dispatcher, matrixDbFactory, Data.WorkstationDb);
            var fileImporterFactory = new RemoteFileImporterFactory(Data.MatrixFileSystem);
            var wsRemoteImporter = new WorkstationRemoteImporter(systemImporter, Client.ClientTransport, fileImporterFactory);

            // Where plus Take(1) creates the watchers once, on the first true value. Until then
            // Subscriptions is null and Dispose does nothing.
            AppExecution.Current.IsLoaded
                .Where(loaded => loaded).Take(1)
                .Subscribe(_ =>
                {
                    Subscriptions = new IDisposable[]
                    {
                        ConfigurationSystem.MonitorChanges(
                            Data.SystemDataFile,
                            Data.PCMonitorDataFile,
                            Data.ConfigurationSystemMutex,
                            () =>
                            {
                                AppExecution.Current.Restart(
                                    () =>
                                    {
                                        systemImporter.Import(configurationSystemImporter);
                                    });
                            }),
                        RemoteSystems.MonitorExports(Client.ClientTransport,
                            wsRemoteImporter.Import)
                    };
                });

            // The address bytes returned by the menu's dialog are wrapped in a FileTransport for
            // the message manager application type before being imported.
            Modularization.ViewModelLocator.Register(new SystemImportMenuItem(User.UserLoginService,
                new SystemImportWindowDialog(Client.ClientTransport, Data.SystemConfiguration.LocalId), 
                ip => wsRemoteImporter.Import(new FileTransport(ip, Common.Interop.LdcSharedKernel.AppType.idWSMsgMngr))));
        }

        public void Dispose()
        {
            // Dispose in reverse order
            Subscriptions?.Reverse().ForEach(s => s.Dispose());
        }
    }
}
