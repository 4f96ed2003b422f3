/*
 * Opens the shared connection, writes version 3 through HistoryDbUpgrader and then calls
 * UpgradeVersion3 before closing the connection. The version is set before the upgrade is called.
 * Because this step runs after the V1 check, it may act on a freshly restored template.
 */
namespace Matrix.Workstation.History {
    using Common.Db;


    /// <summary>
    /// Ensures that a V3 history database is upgraded.
    /// </summary>
    internal sealed class HistoryDatabaseV3Upgrade {
        public HistoryDatabaseV3Upgrade(DaoDatabaseDefinition databaseDefinition, DaoDatabase database)
        {
            DatabaseDefinition = databaseDefinition;
            Database = database;
        }


        DaoDatabaseDefinition DatabaseDefinition { get; }


        DaoDatabase Database { get; }


        public void Upgrade()
        {
            Database.Open();
            HistoryDbUpgrader.SetDatabaseVersion(Database, 3);
            HistoryDbUpgrader.UpgradeVersion3(Database, DatabaseDefinition);
            Database.Close();
        }
    }
}
