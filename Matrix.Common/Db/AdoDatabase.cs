using System;

namespace Matrix.Common.Db
{
    /// <summary>
    /// The database the suite opened through ADO for reading (history, Verifier Tools and
    /// Incident Monitor databases). Calls that find it closed open it.
    /// </summary>
    public class AdoDatabase : SqliteDatabase
    {
        public AdoDatabase(string filePath, string password)
            : base(filePath, password, false)
        {
        }

        /// <summary>The first field of the first row of a count query, 0 for no row.</summary>
        public int GetRecordCount(string sql)
        {
            using (var recordset = GetRecordset(sql))
            {
                return recordset.IsEof || recordset[0] == null ? 0 : Convert.ToInt32(recordset[0]);
            }
        }
    }
}
