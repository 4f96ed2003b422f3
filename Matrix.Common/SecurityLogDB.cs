using System;
using System.IO;
using Matrix.Common.Db;
using static Matrix.Common.Db.DbSchema;

namespace Matrix.Common
{
    /// <summary>
    /// The security log (SecurityLog.mdb): the changes made to a system's security settings, and who
    /// made them.
    /// </summary>
    public static class SecurityLogDB
    {
        /// <summary>
        /// The user that the entries are written for: the one logged in to the program.
        /// </summary>
        public static string currentlyLoggedInUser;

        /// <summary>
        /// Adds an entry, now, under the category (the window the change was made in). The file and
        /// its table are made when missing.
        /// </summary>
        public static void writeSecurityLog(string description, string category)
        {
            var path = MatrixFileSystem.SecurityLogDbPath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var database = new DaoDatabase(path, null, false, true))
            {
                Apply(database, new[] { Table("SecurityLog", Text("User"), Memo("Description"), new FieldDefinition("TimeStamp", FieldTypeDefinition.DATETIME, false), Text("Category")) });
                database.ExecuteNonQuery("INSERT INTO [SecurityLog] ([User], [Description], [TimeStamp], [Category]) VALUES (@p0, @p1, @p2, @p3)",
                    currentlyLoggedInUser, description, DateTime.Now, category);
            }
        }
    }
}
