namespace Matrix.Common.Db
{
    /// <summary>Brings a history database, live or a backup, to the current version.</summary>
    public static class HistoryDbUpgrader
    {
        public static void Upgrade(string filePath)
        {
            using (var database = new DaoDatabase(filePath, WorkstationDB.HistoryPwd))
            {
                SetDatabaseVersion(database, 3);
                UpgradeVersion3(database, new DaoDatabaseDefinition(database));
            }
        }

        /// <summary>Writes the version into HistoryVersion, which it makes when missing.</summary>
        public static void SetDatabaseVersion(DaoDatabase database, int version)
        {
            DbSchema.Apply(database, new[] { DbSchema.Table("HistoryVersion", DbSchema.Long("Version")) });
            if (database.ExecuteNonQuery("UPDATE [HistoryVersion] SET [Version] = @p0", version) == 0)
                database.ExecuteNonQuery("INSERT INTO [HistoryVersion] ([Version]) VALUES (@p0)", version);
        }

        /// <summary>Adds the saved queries and parameters; a database that has them is left as it is.</summary>
        public static void UpgradeVersion3(DaoDatabase database, DaoDatabaseDefinition definition)
        {
            HistoryDB.ApplyVersion3(database);
        }
    }
}
