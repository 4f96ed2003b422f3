using Matrix.Common.Db;
using static Matrix.Common.Db.DbSchema;

namespace Matrix.Common
{
    /// <summary>What the workstation's file archiver reads: the file revisions and every link.</summary>
    public partial interface IMatrixDB
    {
        MatrixDBList<DbFileRevision> GetFileRevisionList();

        bool DeleteFileRevision(ref DbFileRevision fileRevision);

        /// <summary>Records the file at revision 1.</summary>
        bool NewFileRevision(ref DbFileRevision fileRevision, string fileName);

        bool WriteFileRevision(ref DbFileRevision fileRevision);

        /// <summary>The links of every icon.</summary>
        MatrixDBList<DbIconLink> GetIconLinkList();

        /// <summary>The links of every screen.</summary>
        MatrixDBList<DbScreenLink> GetScreenLinkList();
    }

    public sealed partial class MatrixDb
    {
        /// <summary>None when the database has no FileRevision table (FileRevisions.Rebuild makes it).</summary>
        public MatrixDBList<DbFileRevision> GetFileRevisionList()
        {
            Apply(Database, new[] { Table("FileRevision", Key("FileRevisionKey"), Text("FileName"), Long("Revision")) });
            return ReadList(rs => new DbFileRevision { FileRevisionKey = (int)rs["FileRevisionKey"], FileName = (string)rs["FileName"], Revision = (int)rs["Revision"] },
                "SELECT * FROM [FileRevision] ORDER BY [FileRevisionKey]");
        }

        public bool DeleteFileRevision(ref DbFileRevision fileRevision)
        {
            return Database.ExecuteNonQuery("DELETE FROM [FileRevision] WHERE [FileRevisionKey] = @p0", fileRevision.FileRevisionKey) > 0;
        }

        public bool NewFileRevision(ref DbFileRevision fileRevision, string fileName)
        {
            Apply(Database, new[] { Table("FileRevision", Key("FileRevisionKey"), Text("FileName"), Long("Revision")) });
            var key = Database.Insert("INSERT INTO [FileRevision] ([FileName], [Revision]) VALUES (@p0, 1)", fileName);
            fileRevision = new DbFileRevision { FileRevisionKey = key, FileName = fileName, Revision = 1 };
            return true;
        }

        public bool WriteFileRevision(ref DbFileRevision fileRevision)
        {
            return Database.ExecuteNonQuery("UPDATE [FileRevision] SET [FileName] = @p1, [Revision] = @p2 WHERE [FileRevisionKey] = @p0", fileRevision.FileRevisionKey, fileRevision.FileName, fileRevision.Revision) > 0;
        }

        public MatrixDBList<DbIconLink> GetIconLinkList() => ReadList(ReadIconLink, "SELECT * FROM [IconLink] ORDER BY [IconLinkKey]");

        public MatrixDBList<DbScreenLink> GetScreenLinkList() => ReadList(ReadScreenLink, "SELECT * FROM [ScreenLink] ORDER BY [ScreenLinkKey]");
    }

    /// <summary>A row of FileRevision: a file of the system folder, by its path within it, and its revision.</summary>
    public struct DbFileRevision
    {
        public int FileRevisionKey { get; set; }

        public string FileName { get; set; }

        public int Revision { get; set; }
    }

    /// <summary>The kinds of media that a device links to (DbDeviceLink.Type).</summary>
    public static class DeviceLinkType
    {
        public const DbIconLinkTypeEnum DocumentLink = DbIconLinkTypeEnum.Document;

        public const DbIconLinkTypeEnum ImageLink = DbIconLinkTypeEnum.Image;

        public const DbIconLinkTypeEnum AudioLink = DbIconLinkTypeEnum.Sound;

        public const DbIconLinkTypeEnum VideoLink = DbIconLinkTypeEnum.Video;
    }

    /// <summary>The kinds of media that an icon links to (DbIconLink.Type).</summary>
    public static class IconLinkType
    {
        public const DbIconLinkTypeEnum DocumentLink = DbIconLinkTypeEnum.Document;

        public const DbIconLinkTypeEnum ImageLink = DbIconLinkTypeEnum.Image;

        public const DbIconLinkTypeEnum AudioLink = DbIconLinkTypeEnum.Sound;

        public const DbIconLinkTypeEnum VideoLink = DbIconLinkTypeEnum.Video;
    }
}
