/*
 * Wires the monitoring-profiles feature into the modular UI. On Initialize it creates the profile
 * service, adds the pane to the content catalog and registers the menu item, and Dispose releases
 * the service. Initialize has to run before anything opens the pane, because the pane's view model
 * reads UserMonitoringProfileService. Dispose does nothing if Initialize never ran.
 */
using System;

namespace Matrix.Workstation
{
    sealed class MonitoringModule : Common.IModule, IDisposable
    {
        public MonitoringModule(
            ModularizationModule modularization,
            DataModule data,
            Users.UserModule user)
        {
            Modularization = modularization;
            Data = data;
            User = user;
        }

        ModularizationModule Modularization { get; }

        DataModule Data { get; }

        Users.UserModule User { get; }

        UserMonitoringProfileService UserMonitoringProfileService { get; set; }

        void Common.IModule.Initialize()
        {
            UserMonitoringProfileService = new UserMonitoringProfileService(Modularization.EventAggregator, Data.WorkstationData, Data.MatrixDataCache);
            var monitoringProfilePermission = new MonitoringProfilesViewPermission(User.UserLoginService);
            // Lazy defers building the pane and its view model until the pane is first needed. The
            // same permission object also gates the menu item.
            var monitoringProfilesPane = new Lazy<Views.MonitoringProfilesPane>(() => new Views.MonitoringProfilesPane(new ViewModels.MonitoringProfilesPaneViewModel(UserMonitoringProfileService, monitoringProfilePermission, Data, Modularization.DialogService)));

            Modularization.ContentPaneCatalog.Add("MonitoringProfiles", monitoringProfilesPane);
            Modularization.ViewModelLocator.Register(new MonitoringProfilesMenuItem(Modularization.ModularView, monitoringProfilePermission));
        }

        public void Dispose()
        {
            UserMonitoringProfileService?.Dispose();
        }
    }
}
