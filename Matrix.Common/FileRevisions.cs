using System.IO;
using System.Linq;
using Matrix.Common.Db;
using static Matrix.Common.Db.DbSchema;

namespace Matrix.Common
{
    /// <summary>
    /// The revisions of a system's files, kept in its Matrix.mdb (table FileRevision): one row per
    /// file, named by its path within the system folder.
    /// </summary>
    public sealed class FileRevisions
    {
        /// <summary>
        /// Records anew every file of the folder that holds the database (the database aside), each
        /// at revision 1.
        /// </summary>
        public static void Rebuild(string matrixDbFile)
        {
            var directory = Path.GetDirectoryName(matrixDbFile);
            var files = Directory.GetFiles(directory, "*", SearchOption.AllDirectories).Where(file => file != matrixDbFile).ToList();
            using (var database = new DaoDatabase(matrixDbFile))
            {
                Apply(database, new[] { Table("FileRevision", Key("FileRevisionKey"), Text("FileName"), Long("Revision")) });
                database.BeginTransaction();
                database.ExecuteNonQuery("DELETE FROM [FileRevision]");
                foreach (var file in files)
                {
                    database.ExecuteNonQuery("INSERT INTO [FileRevision] ([FileName], [Revision]) VALUES (@p0, 1)", file.Substring(directory.Length + 1));
                }
            }
        }
    }
}
