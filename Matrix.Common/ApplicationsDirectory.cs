using System.Collections.Generic;
using System.IO;
using System.Linq;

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
        /// The empty history database that a new or repaired history starts from.
        /// </summary>
        public string HistoryDbTemplateFile => Path.Combine(Directory, "History.mdb");

        /// <summary>
        /// The empty NetLogic formulas database that a new workstation starts from.
        /// </summary>
        public string FormulasDbTemplateFile => Path.Combine(Directory, "Formulas.mdb");

        /// <summary>
        /// The mass upgrade tool, which the workstation starts after it has upgraded the live system.
        /// </summary>
        public string EmbeddedMassUpgradeFile => Path.Combine(Directory, "MassUpgrade", "EmbeddedMassUpgrade.exe");

        /// <summary>
        /// The media delivered with the product, which a system's folders may name without holding.
        /// </summary>
        public FileSystemDirectory DefaultImages => new FileSystemDirectory(Path.Combine(Directory, "Defaults", "Images"));

        public FileSystemDirectory DefaultAudio => new FileSystemDirectory(Path.Combine(Directory, "Defaults", "Audio"));

        public FileSystemDirectory DefaultVideos => new FileSystemDirectory(Path.Combine(Directory, "Defaults", "Videos"));

        public FileSystemDirectory DefaultDocuments => new FileSystemDirectory(Path.Combine(Directory, "Defaults", "Documents"));

        /// <summary>
        /// A file of an installed program: {its application type}\{file name}.
        /// </summary>
        public string GetApplicationFile(Interop.LdcSharedKernel.AppType appType, string fileName) => Path.Combine(Directory, appType.ToString(), fileName);

        /// <summary>
        /// The command menus of the node types, one AppName.cfg file each.
        /// </summary>
        public string PlugInFileDirectory => Path.Combine(Directory, "PlugIns");

        /// <summary>
        /// The key=value maps that the panel database importers translate types with, each from a
        /// panel's type to the Matrix type.
        /// </summary>
        public string NfnToMatrixNodeTypeMapFile => Path.Combine(Directory, "Maps", "NfnToMatrixNodeType.map");

        public string NupToMatrixDeviceTypeMapFile => Path.Combine(Directory, "Maps", "NupToMatrixDeviceType.map");

        public string Afp400ToMatrixDeviceTypeMapFile => Path.Combine(Directory, "Maps", "Afp400ToMatrixDeviceType.map");

        public string Am2020ToMatrixDeviceTypeMapFile => Path.Combine(Directory, "Maps", "Am2020ToMatrixDeviceType.map");

        /// <summary>
        /// The icon sets, one subfolder of IconSets each; none when the folder is missing.
        /// </summary>
        public IEnumerable<IconSetDirectory> IconSets
        {
            get
            {
                var directory = Path.Combine(Directory, "IconSets");
                return System.IO.Directory.Exists(directory)
                    ? System.IO.Directory.GetDirectories(directory).OrderBy(d => d).Select(d => new IconSetDirectory(d)).ToList()
                    : Enumerable.Empty<IconSetDirectory>();
            }
        }
    }
}
