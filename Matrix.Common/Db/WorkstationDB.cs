using System;
using System.Globalization;

namespace Matrix.Common.Db
{
    /// <summary>
    /// The workstation's own database (Workstation.mdb). Each read closes the file again, as the
    /// callers keep the object without disposing it.
    /// </summary>
    public sealed class WorkstationDB
    {
        public WorkstationDB(string filePath)
        {
            Database = new DaoDatabase(filePath);
        }

        private DaoDatabase Database { get; }

        /// <summary>The row of WorkstationParameter with the key, or null.</summary>
        public WorkstationParameter GetParameter(string key)
        {
            try
            {
                var value = Database.ExecuteScalar("SELECT [ParamValue] FROM [WorkstationParameter] WHERE [ParamKey] = @p0", key);
                return value == null ? null : new WorkstationParameter(key, Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            finally
            {
                Database.Close();
            }
        }
    }

    /// <summary>A named value that the workstation keeps (layouts, the test monitoring profile ...).</summary>
    public sealed class WorkstationParameter
    {
        public WorkstationParameter(string key, string value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; }

        public string Value { get; }
    }
}
