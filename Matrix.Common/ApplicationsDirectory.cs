using System.IO;

namespace Matrix.Common
{
    /// <summary>
    /// The installed programs, one folder each, and the templates and maps they share.
    /// </summary>
    public sealed class ApplicationsDirectory
    {
        public ApplicationsDirectory(string directory)
        {
            Directory = directory;
        }

        public string Directory { get; }

        public string CertificateManagerDirectory => Path.Combine(Directory, "CertificateManager");

        public string LicenseManagerDirectory => Path.Combine(Directory, "LicenseManager");

        /// <summary>
        /// The database of the panel types: node, device and application types, floor areas.
        /// </summary>
        public string MstStatDbFile => Path.Combine(Directory, "MstStat.mdb");

        /// <summary>
        /// The empty workstation database that a new workstation starts from.
        /// </summary>
        public string WorkstationDbTemplateFile => Path.Combine(Directory, "Workstation.mdb");

        /// <summary>
        /// The command menus of the node types, one AppName.cfg file each.
        /// </summary>
        public string PlugInFileDirectory => Path.Combine(Directory, "PlugIns");
    }
}
