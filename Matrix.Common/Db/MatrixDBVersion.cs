using System;
using Matrix.Common.Db;
using Microsoft.Data.Sqlite;

namespace Matrix.Common
{
    /// <summary>The version of the system database's tables, kept in its table Version.</summary>
    public static class MatrixDBVersion
    {
        /// <summary>The version that MatrixDb.Create makes.</summary>
        public const string Current = "5.1";

        /// <summary>
        /// True when the file is a system database of the current version; with
        /// <paramref name="allowUpgrade"/> also of an older one, which MatrixDb.Create brings up to
        /// date. A missing file, or one that is not a system database, fails.
        /// </summary>
        public static bool Verify(string filePath, bool allowUpgrade = false)
        {
            try
            {
                using (var database = new DaoDatabase(filePath))
                {
                    var current = Version.Parse(Current);
                    return database.ExecuteScalar("SELECT [VersionNo] FROM [Version]") is string text && Version.TryParse(text, out var version)
                        && (version == current || allowUpgrade && version < current);
                }
            }
            catch (SqliteException)
            {
                return false;
            }
        }
    }
}
