using System;
using System.IO;

namespace Matrix.Common
{
    /// <summary>
    /// Where the suite is installed. Each program runs from the installation folder, so the
    /// root defaults to the running program's own folder.
    /// </summary>
    public static class MatrixApplication
    {
        public static string RootPath { get; set; } = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

        /// <summary>
        /// The folder of the configuration files that the tools share (EncryptedConfiguration.DAT ...).
        /// </summary>
        public static string SystemResourcePath => Path.Combine(RootPath, "SystemResource");

        /// <summary>
        /// The live data folder, which holds the systems of this PC.
        /// </summary>
        public static string RootDataPath => Path.Combine(RootPath, "LiveData");
    }
}
