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
    }
}
