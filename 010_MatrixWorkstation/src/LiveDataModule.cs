/*
 * Starts the workstation's live-data plumbing. Initialize builds the MatrixDataCacheUpdater over
 * the shared cache, configuration and database objects. It registers a lazily built Options pane
 * and its menu item under one shared view permission. It then starts three long-running watchers
 * over the key permissions and the client's local event cache, keeping each returned handle.
 * Dispose releases those handles and then the updater.
 */
using System;
using Matrix.Common;
using Matrix.Workstation.Client;
using Matrix.Workstation.Users;
using Matrix.Workstation.ViewModels;
using Matrix.Workstation.Views;

namespace Matrix.Workstation
{
    internal sealed class LiveDataModule : IModule, IDisposable
    {
        public LiveDataModule
        (
            DataModule data,
            ModularizationModule modularization,
            UserModule user,
            ClientModule client,
            PCMonitor.PCMonitorModule pcMonitor,
            NetLogic.NetLogicModule netLogic
        )
        {
            Data = data;
            Modularization = modularization;
            User = user;
            Client = client;
            PCMonitor = pcMonitor;
            NetLogic = netLogic;
        }

        private DataModule Data { get; }
        private ModularizationModule Modularization { get; }
        private UserModule User { get; }
        private ClientModule Client { get; }
        private PCMonitor.PCMonitorModule PCMonitor { get; }
        private NetLogic.NetLogicModule NetLogic { get; }

        /// <summary>
        /// Created in Initialize and released last in Dispose.
        /// </summary>
        private MatrixDataCacheUpdater MatrixDataCacheUpdater { get; set; }
        public MatrixDbWriter MatrixDbWriter { get; set; }
        /// <summary>
        /// These hold the handles returned by the Run and Report calls in Initialize; disposing a
        /// handle ends its watcher.
        /// </summary>
        private IDisposable DataPermissionValidatorSubscription { get; set; }
        private IDisposable KeyEventReporter { get; set; }
        private IDisposable KeyMonitor { get; set; }

        void IModule.Initialize()
        {
            MatrixDataCacheUpdater = new MatrixDataCacheUpdater
            (
                Data.MatrixDataCache,
                Data.SystemConfiguration,
                Modularization.EventAggregator,
                Data.MstStatDb,
                Data.WorkstationData,
                Data.MatrixDbWriter,
                Data.KeyPermissions
            );

            // One permission instance feeds both the pane's view model and the menu item, so both
            // apply the same check.
            var viewPermission = new OptionsViewPermission(User.UserLoginService);

            var optionsPane = new Lazy<OptionsPane>
            (
                () => new OptionsPane
                (
                    new OptionsPaneViewModel
                    (
                        Modularization.DialogService,
                        Data.MatrixDataCache,
                        Data.SystemConfiguration,
                        Client.ClientTransport,
                        Data.WorkstationData,
                        PCMonitor.PCHealth,
                        Data.KeyPermissions,
                        viewPermission
                    )
                )
            );

            // The catalog holds the Lazy, so OptionsPaneViewModel is built only when the Options
            // pane is first resolved.
            Modularization.ContentPaneCatalog.Add("Options", optionsPane);

            Modularization.ViewModelLocator.Register
            (
                new OptionsMenuItem
                (
                    Modularization.ModularView,
                    viewPermission
                )
            );

            // Starts the validator over these five sources and keeps the returned handle so that
            // Dispose can end it.
            DataPermissionValidatorSubscription = DataPermissionValidator.Run
            (
                Data.KeyPermissions,
                Data.SystemConfiguration,
                Client.ClientLocalEventCache,
                Data.WorkstationData,
                NetLogic.NetLogicFormulaDb
            );

            // Reporting runs until the returned handle is disposed.
            KeyEventReporter =
                KeyEvents.Report(Data.KeyPermissions, Client.ClientLocalEventCache);

            // Runs until its handle is disposed; it receives the event aggregator along with the
            // key permissions.
            KeyMonitor = KeyPermissionsMonitor.Run
            (
                Data.KeyPermissions,
                Modularization.EventAggregator
            );
        }

        /// <summary>
        /// The watchers are released before the updater; null-conditional calls let Dispose run
        /// even if Initialize never did.
        /// </summary>
        public void Dispose()
        {
            KeyEventReporter?.Dispose();
            KeyMonitor?.Dispose();
            DataPermissionValidatorSubscription?.Dispose();
            MatrixDataCacheUpdater?.Dispose();
        }
    }
}
