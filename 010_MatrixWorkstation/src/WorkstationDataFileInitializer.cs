/*
 * Makes sure the workstation database exists and brings it and the workstation config up to the
 * current layout. Run adds the database from the template when it is missing, applies the
 * encryption upgrade, then opens one DAO connection and runs the versioned upgrades in ascending
 * version order, with the two config upgrades placed between V430 and V450. DatabaseCompactUpgrade
 * compacts a database file opened with the workstation password.
 */
using Matrix.Common;
using Matrix.Common.Db;

namespace Matrix.Workstation
{
	internal static class WorkstationDataInitializer
	{
		public static void Run(IMatrixFileSystem fileSystem)
		{
			fileSystem.LiveData.Workstation.AddIfMissing(fileSystem.Applications.WorkstationDbTemplateFile);
			// The encryption upgrade runs before the file is opened with the workstation password
			// below.
			new DatabaseEncryptionUpgrade(fileSystem.LiveData.WorkstationDbFile).Upgrade();

			using (var daoDatabase = new DaoDatabase(fileSystem.LiveData.WorkstationDbFile, WorkstationDB.WorkStationPwd))
			{
				var database = new DaoDatabaseDefinition(daoDatabase);
				new WorkstationDatabaseV311Upgrade(database, daoDatabase).Upgrade();
				new WorkstationDatabaseV314Upgrade(database, daoDatabase).Upgrade();
				new WorkstationDatabaseV316Upgrade(database, daoDatabase).Upgrade();
				new WorkstationDatabaseV400Upgrade(database, daoDatabase).Upgrade();
				new WorkstationDatabaseV422Upgrade(database, daoDatabase).Upgrade();
				new WorkstationDatabaseV430Upgrade(database, daoDatabase, fileSystem).Upgrade();
				new WorkstationConfigV1Upgrade(fileSystem).Upgrade();
				new WorkstationConfigV2Upgrade(fileSystem).Upgrade();
				new WorkstationDatabaseV450Upgrade(database, daoDatabase, fileSystem).Upgrade();
				new WorkstationDatabaseV460Upgrade(database, daoDatabase).Upgrade();
			}
		}
	}

	internal sealed class DatabaseCompactUpgrade
	{
		public DatabaseCompactUpgrade(string filePath)
		{
			FilePath = filePath;
		}

		private string FilePath { get; }

		public void Upgrade()
		{
			using (var db = new DaoDatabase(FilePath, WorkstationDB.WorkStationPwd,true))
			{
				db.Compact(true, NetLogicDB.DatabasePassword);
			}
		}
	}
}
