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
    }
}
