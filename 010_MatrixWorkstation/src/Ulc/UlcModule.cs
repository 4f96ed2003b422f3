/*
 * Creates this module's services and registers their view models according to the configured
 * system mode. View, Operate and Admin modes get the alarm-canceled and automatic-silence monitors
 * and their indicators. View and Operate also get the alarm signal cancel service and command.
 * Only View mode gets the Dcc control service, node monitor, activity subscription, menu item,
 * indicator, request command and node pane. Dispose releases whatever Initialize created.
 */
using System;
using Matrix.Common;
using Matrix.Workstation.Client;
using Matrix.Workstation.History;
using Matrix.Workstation.Users;

namespace Matrix.Workstation.Ulc
{
    internal sealed class UlcModule : IModule, IDisposable
    {
        public UlcModule( ModularizationModule modularization, DataModule data, HistoryModule history, UserModule user, ClientModule client )
        {
            Modularization = modularization;
            Data = data;
            History = history;
            User = user;
            Client = client;
        }

        private ModularizationModule Modularization { get; }

        private DataModule Data { get; }

        private HistoryModule History { get; }

        private UserModule User { get; }

        private ClientModule Client { get; }

        /// <summary>
        /// Set only in View mode, from the value returned by DccActivityService.Run.
        /// </summary>
        private IDisposable DccActivitySubscription { get; set; }

        private DccControlService DccControlService { get; set; }

        private DccNodeControlMonitor DccNodeControlMonitor { get; set; }

        private AutomaticAlarmSilenceMonitor AutomaticAlarmSilenceMonitor { get; set; }

        private AlarmCanceledMonitor AlarmCanceledMonitor { get; set; }

        private AlarmSignalCancelService AlarmSignalCancelService { get; set; }

        void IModule.Initialize()
        {
            SystemMode systemMode = Data.SystemConfiguration.SystemMode;

            // Each mode check stands alone, so View mode passes all three blocks, Operate the
            // first two and Admin only this one.
            if ( systemMode.In( SystemMode.View, SystemMode.Operate, SystemMode.Admin ) )
            {
                AlarmCanceledMonitor = new AlarmCanceledMonitor( Modularization.EventAggregator );
                AutomaticAlarmSilenceMonitor = new AutomaticAlarmSilenceMonitor( Modularization.EventAggregator );
                Modularization.ViewModelLocator.Register( new AlarmSignalsCanceledIndicatorViewModel( AlarmCanceledMonitor ) );
                Modularization.ViewModelLocator.Register( new AudiblesAutomaticSilenceIndicatorViewModel( AutomaticAlarmSilenceMonitor ) );
            }

            if ( systemMode.In( SystemMode.View, SystemMode.Operate ) )
            {
                AlarmSignalCancelService = new AlarmSignalCancelService( Modularization.EventAggregator, Data.MatrixDataCache, Client.ClientTransport,
                                                                         User.UserLoginService, History.CommandLogger );
                Modularization.ViewModelLocator.Register( new AlarmSignalCancelCommandViewModel( AlarmSignalCancelService ) );
                // The command is built inline with the same cache, transport, login service and
                // logger as the cancel service, and no field keeps it, so Dispose does not release
                // it.
                Modularization.ViewModelLocator.Register( new AlarmSignalCommandViewModel( new AlarmSignalCommand( Data.MatrixDataCache, Client.ClientTransport,
                                                                                                                   User.UserLoginService, History.CommandLogger ),
                                                                                           Modularization.DialogService ) );
            }

            if ( systemMode == SystemMode.View )
            {
                // The launcher is created here and handed only to DccControlService.
                DccWindowLauncher dccWindowLauncher = new DccWindowLauncher();
                DccControlService = new DccControlService( Modularization.EventAggregator, Client.ClientTransport, dccWindowLauncher, Data.MatrixDataCache,
                                                           History.CommandLogger, User.UserLoginService );
                DccNodeControlMonitor = new DccNodeControlMonitor( Modularization.EventAggregator, Data.MatrixDataCache );
                DccActivitySubscription = DccActivityService.Run( Client.ClientTransport, Data.MatrixDataCache );

                DccNodesViewPermission viewPermission = new DccNodesViewPermission( User.UserLoginService );
                // Lazy defers building the pane and its view model, which subscribes to the node
                // monitor's events, until the Lazy value is first read. The same permission object
                // also goes to the menu item.
                Lazy<DccNodesPane> dccNodesPane = new Lazy<DccNodesPane>( () =>
                                                                             new DccNodesPane(
                                                                                 new DccNodesPaneViewModel( DccNodeControlMonitor, viewPermission ) ) );

                Modularization.ViewModelLocator.Register( new DccNodesMenuItem( Modularization.ModularView, viewPermission ) );
                Modularization.ViewModelLocator.Register( new DccControlIndicatorViewModel( DccControlService ) );
                Modularization.ViewModelLocator.Register( new DccRequestCommandViewModel( DccControlService, User.UserLoginService ) );
                Modularization.ContentPaneCatalog.Add( "DccNodeList", dccNodesPane );
            }
        }

        public void Dispose()
        {
            // The null-conditional calls cover members that a mode left unset; in Admin mode only
            // the two alarm monitors are disposed.
            DccActivitySubscription?.Dispose();
            DccControlService?.Dispose();
            DccNodeControlMonitor?.Dispose();
            AutomaticAlarmSilenceMonitor?.Dispose();
            AlarmCanceledMonitor?.Dispose();
            AlarmSignalCancelService?.Dispose();
        }
    }
}
