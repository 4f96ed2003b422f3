namespace Matrix.Common.Db
{
    /// <summary>The NetLogic formulas database (Formulas.mdb).</summary>
    public sealed class NetLogicDB
    {
        /// <summary>The formulas database takes the system database's configured password.</summary>
        public static string DatabasePassword => MatrixDb.MatDBPwd;
    }
}
