using System;
using System.IO;

namespace Matrix.Common
{
    /// <summary>
    /// The folders and files of the suite's installation and data.
    /// </summary>
    public class MatrixFileSystem
    {
        public MatrixFileSystem()
        {
            Applications = new ApplicationsDirectory(Path.Combine(MatrixApplication.RootPath, "Applications"));
        }

        /// <summary>
        /// The security log database, kept in the user's local application data.
        /// </summary>
        public static string SecurityLogDbPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Honeywell", "Matrix", "Databases", "SecurityLog.mdb");

        public ApplicationsDirectory Applications { get; }
    }
}
