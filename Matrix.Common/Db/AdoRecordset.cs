namespace Matrix.Common.Db
{
    /// <summary>
    /// A recordset read through ADO, as the readers of the panel tool databases name it; every
    /// recordset of the SQLite wrappers is one.
    /// </summary>
    public interface AdoRecordset : IRecordset
    {
    }
}
