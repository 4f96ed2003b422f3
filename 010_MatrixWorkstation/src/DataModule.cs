/*
 * Builds the workstation's shared data services in one fixed sequence inside Initialize and
 * exposes them as properties that are set once there. The hardware key and permissions come first,
 * then configuration and data files, the splash screen, a database version check, the disclaimer
 * and configuration change handling. The startup initializer procedure runs next, then archiving
 * and cache loading over short-lived matrix database connections, then the workstation database
 * upgrades. A background MatrixDbWriter that receives this module comes last, and Dispose only
 * stops that writer.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Matrix.Common;
using Matrix.Common.Data.Initialization;
using Matrix.Common.Db;
using Matrix.Common.Ui;
using IDisposable = System.IDisposable;

namespace Matrix.Workstation
{
	internal sealed class DataModule : IModule, IDisposable
	{
		public IMatrixFileSystem MatrixFileSystem { get; private set; }
		public IHardwareKey HardwareKey { get; private set; }
		public KeyPermissions KeyPermissions { get; private set; }
		public SystemConfiguration SystemConfiguration { get; private set; }
		public WorkstationData WorkstationData { get; private set; }
		public IWorkstationDB WorkstationDb { get; private set; }
		public IMstStatDB MstStatDb { get; private set; }
		public MatrixDataCache MatrixDataCache { get; private set; }
		public SystemDataFile SystemDataFile { get; private set; }
		public IDisposable SplashScreen { get; private set; }
		public PCMonitorDataFile PCMonitorDataFile { get; private set; }
		public MatrixSystemMutex MatrixSystemMutex { get; private set; }
		public MatrixConfigurationSystemMutex ConfigurationSystemMutex { get; private set; }
		public MatrixDbWriter MatrixDbWriter { get; private set; }

		void IModule.Initialize()
		{
			// KeyPermissions below is built from this key, so the key must be obtained first.
			HardwareKey = AppExecution.Current.Persistence.GetOrAdd(() => new HardwareKey());

			// GetCommandLineArgs includes the executable path, and Contains compares whole
			// arguments, so "-k" must appear as its own argument with exact case.
			if ((Environment.GetCommandLineArgs().ToList()).Contains("-k"))
			{
				KeyWait.Run(HardwareKey);
			}

			MatrixFileSystem = new MatrixFileSystem();

			KeyPermissions = AppExecution.Current.Persistence.GetOrAdd(() => new KeyPermissions(HardwareKey));
			// The system mode is read from the live matrix data file, and the NetLogic permission
			// depends on the permissions passed here.
			SystemConfiguration = new SystemConfiguration(KeyPermissions, MatrixFileSystem.LiveSystem.MatrixDataFile);
			var workstationConfigFile = new WsConfigFile(MatrixFileSystem.LiveData.WsConfigFile);
			WorkstationDb = new WorkstationDB(MatrixFileSystem.LiveData.WorkstationDbFile);
			WorkstationData = new WorkstationData(workstationConfigFile, WorkstationDb, KeyPermissions);
			MstStatDb = new MstStatDB(MatrixFileSystem.Applications.MstStatDbFile);
			// The parsed data is read once and shared by ConfigurationChange and the
			// MatrixDataCache below.
			var matrixData = new MatrixDataFile(MatrixFileSystem.LiveSystem.MatrixDataFile).Read();
			SystemDataFile = new SystemDataFile(MatrixFileSystem.LiveData.SystemDataFile);
			// The PCMonitor location is created before the data file inside it is opened.
			MatrixFileSystem.LiveData.PCMonitor.Create();
			PCMonitorDataFile = new PCMonitorDataFile(MatrixFileSystem.LiveData.PCMonitorFile);
			MatrixSystemMutex = new MatrixSystemMutex();
			ConfigurationSystemMutex = new MatrixConfigurationSystemMutex();
			SplashScreen = global::Matrix.Workstation.SplashScreen.Show(HardwareKey);

			// The version check runs only when the database file exists, so a missing file does
			// not stop startup here.
			if (MatrixFileSystem.FileExists(MatrixFileSystem.LiveSystem.MatrixDbFile) &&
				!MatrixDBVersion.Verify(MatrixFileSystem.LiveSystem.MatrixDbFile))
			{
				throw new AppStartException($"{TranslatorExtensions.Translate("File Not Found", 982)}: {TranslatorExtensions.Translate("Matrix Database", 6331)}, {TranslatorExtensions.Translate("Version: %1", 10766, MatrixDBVersion.Current)}");
			}

			Disclaimer.Accept(HardwareKey.Brand, KeyPermissions, SplashScreen);
			ConfigurationChange.Run(SystemConfiguration, matrixData, WorkstationData, new PCLogOff().LogOff);

			var initializeStartup = Initializer.GetProcedure(new Configuration(MatrixFileSystem.LiveData.LiveSystem)
				.IncludeDataDirectoryUpgrade()
				.IncludeFloorplanToInfiniteCanvasUpgrader()
				.UseRandomSystemDescription()
				.IncludeProgress(MatrixFileSystem.LiveData.Directory)
				.IncludeDataBackup()
				.IncludeAdminPasswordPrompt()
				.IncludeSystemPasswordPrompt());

			// The mass upgrade tool starts only when the procedure is an Upgrader, Execute reports
			// an upgrade, and the embedded file exists.
			var upgraded = initializeStartup.Execute();

			if (initializeStartup is Upgrader && upgraded && MatrixFileSystem.FileExists(MatrixFileSystem.Applications.EmbeddedMassUpgradeFile))
			{
				Process.Start(MatrixFileSystem.Applications.EmbeddedMassUpgradeFile);
			}

			// The first connection archives files and loads the cache, and it is disposed before
			// the workstation database upgrades run.
			using (var db = new MatrixDb(MatrixFileSystem.LiveSystem.MatrixDbFile))
			{
				new FileArchiver(MatrixFileSystem).Run(db);

				MatrixDataCache = new MatrixDataCache(MstStatDb, matrixData);
				MatrixDataCache.Load(db);
			}

			WorkstationDataInitializer.Run(MatrixFileSystem);

			// A second connection loads the monitoring profile after the workstation upgrades have
			// run.
			using (var db = new MatrixDb(MatrixFileSystem.LiveSystem.MatrixDbFile))
			{
				MatrixDataCache.LoadMonitoringProfile(db);
			}

			MatrixDataCache.SetTestMonitoringProfileId(WorkstationData.TestMonitoringProfileId);

			// The writer gets its own connection and disposes it when its loop ends. It is created
			// last because it reaches MatrixDataCache through this module.
			MatrixDbWriter = new MatrixDbWriter(new MatrixDb(MatrixFileSystem.LiveSystem.MatrixDbFile), this);
		}

		/// <summary>
		/// The null-conditional call covers an Initialize that threw before the writer existed.
		/// </summary>
		public void Dispose() => MatrixDbWriter?.Dispose();
	}
}
