using System.Collections.Generic;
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
        private readonly IMatrixDB matrixDb;

        public FileRevisions(IMatrixDB matrixDb)
        {
            this.matrixDb = matrixDb;
        }

        /// <summary>
        /// Raises the revision of each file (named by its path within the system folder) by one; a
        /// file not yet recorded is recorded at revision 1.
        /// </summary>
        public void AddOrUpdate(IEnumerable<string> fileNames)
        {
            var revisions = matrixDb.GetFileRevisionList().GroupBy(r => r.FileName).ToDictionary(g => g.Key, g => g.First());
            foreach (var fileName in fileNames.Distinct())
            {
                var revision = default(DbFileRevision);
                if (revisions.TryGetValue(fileName, out revision))
                {
                    revision.Revision++;
                    matrixDb.WriteFileRevision(ref revision);
                }
                else
                {
                    matrixDb.NewFileRevision(ref revision, fileName);
                }
            }
        }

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
