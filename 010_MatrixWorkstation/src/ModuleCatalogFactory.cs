/*
 * Builds the workstation's module catalog by chaining AddModule calls, one per module type, on a
 * ModuleCatalog over the given Unity container, and returns it. App passes this factory to
 * AppExecution at start.
 */
using Unity;

namespace Matrix.Workstation
{
	internal sealed class ModuleCatalogFactory : IModuleCatalogFactory
	{
		public IModuleCatalog Create(IUnityContainer container)
		{
			// SignModule takes ModularizationModule, UserModule, DataModule and HistoryModule in
			// its constructor, and each of those four is added earlier in this chain.
			return new ModuleCatalog(container)
				.AddModule<ModularizationModule>()
				.AddModule<DataModule>()
				.AddModule<Users.UserModule>()
				.AddModule<History.HistoryModule>()
				.AddModule<Diagnostic.DiagnosticsModule>()
				.AddModule<AdviseEvents.AdviseEventModule>()
				.AddModule<Client.ClientModule>()
				.AddModule<PCMonitor.PCMonitorModule>()
				.AddModule<Email.EmailModule>()
				.AddModule<Commands.CommandModule>()
				.AddModule<NetLogic.NetLogicModule>()
				.AddModule<LiveDataModule>()
				.AddModule<ScreenModule>()
				.AddModule<NfnAudioModule>()
				.AddModule<NfnMassNotificationModule>()
				.AddModule<NfnExplorerModule>()
				.AddModule<SmokeControlModule>()
				.AddModule<EventListModule>()
				.AddModule<Commands.AcknowledgeModule>()
				.AddModule<StatusClasses.StatusClassModule>()
				.AddModule<NodeControl.NodeControlModule>()
				.AddModule<FloorplanModule>()
				.AddModule<AudibleModule>()
				.AddModule<Signs.SignModule>()
				.AddModule<TextPaging.TextPagingModule>()
				.AddModule<Ulc.UlcModule>()
				.AddModule<IxdaRen.IxdaRenModule>()
				.AddModule<MonitoringModule>()
				.AddModule<ExternalApplications.ExternalApplicationModule>()
				.AddModule<DataImport.DataImportModule>()
				.AddModule<TestMonitoringModule>()
				.AddModule<WorkstationWindowModule>();
		}
	}
}
