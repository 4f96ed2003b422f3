using System;
using System.IO;

namespace Matrix.Common
{
    /// <summary>
    /// The folders of this PC's installation.
    /// </summary>
    public sealed class PcDirectory
    {
        /// <summary>
        /// The folder of the running program, which holds its Icons and Resources.
        /// </summary>
        public string CurrentAssemblyDirectory => AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

        /// <summary>
        /// The panel programming tools that the workstation starts, installed with the suite.
        /// </summary>
        public string VeriFire1020File => Path.Combine(MatrixApplication.RootPath, "Applications", "VeriFire1020", "VeriFire1020.exe");

        public string VeriFireToolsFile => Path.Combine(MatrixApplication.RootPath, "Applications", "VeriFireTools", "VeriFireTools.exe");
    }
}
