using System;
using System.IO;
using Matrix.Common.Interop.LdcSharedKernel;

namespace Matrix.Common
{
    /// <summary>
    /// Where the suite is installed. Each program runs from the installation folder, so the
    /// root defaults to the running program's own folder. An instance is one application type.
    /// </summary>
    public sealed class MatrixApplication
    {
        public MatrixApplication(AppType appType)
        {
            AppType = appType;
        }

        public AppType AppType { get; }

        /// <summary>
        /// The type's short name as the catalog gives it, or the type's own name when the catalog
        /// does not know the type.
        /// </summary>
        public string ShortName => GetCatalogEntry(AppType)?.ShortName ?? AppType.ToString();

        /// <summary>
        /// The type's program as the catalog gives it; empty when it has none, null when the catalog
        /// does not know the type.
        /// </summary>
        public string ExeName => GetCatalogEntry(AppType)?.ExecutableName;

        /// <summary>
        /// Whether the catalog has the workstation start the type's program with the applications.
        /// </summary>
        public bool CanRunAtStartup => GetCatalogEntry(AppType)?.CanRunAtStartup == true;

        /// <summary>
        /// The folder of the type's program (see GetApplicationPath).
        /// </summary>
        public string ApplicationPath => GetApplicationPath(AppType);

        public static string RootPath { get; set; } = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

        /// <summary>
        /// The folder of the configuration files that the tools share (EncryptedConfiguration.DAT ...).
        /// </summary>
        public static string SystemResourcePath => Path.Combine(RootPath, "SystemResource");

        /// <summary>
        /// The live data folder, which holds the systems of this PC.
        /// </summary>
        public static string RootDataPath => Path.Combine(RootPath, "LiveData");

        /// <summary>
        /// The folder of an installed program: Applications\{its application type}.
        /// </summary>
        public static string GetApplicationPath(AppType appType)
        {
            return Path.Combine(RootPath, "Applications", appType.ToString());
        }

        /// <summary>
        /// The file name of the program that configures the application type, as the catalog
        /// gives it; null when the catalog does not know the type.
        /// </summary>
        public static string GetConfigurationToolExeName(AppType appType)
        {
            return GetCatalogEntry(appType)?.ConfigToolExeName;
        }

        /// <summary>
        /// Whether the suite may use the application type: the catalog knows it.
        /// </summary>
        public static bool IsTypeAllowed(AppType appType) => GetCatalogEntry(appType) != null;

        private static Db.AppType GetCatalogEntry(AppType appType)
        {
            using (var mstStatDb = new Db.MstStatDB(new MatrixFileSystem().Applications.MstStatDbFile))
            {
                return mstStatDb.GetAppType((int)appType);
            }
        }
    }

    public static class AppTypeExtensions
    {
        /// <summary>
        /// See MatrixApplication.IsTypeAllowed.
        /// </summary>
        public static bool IsTypeAllowed(this AppType appType) => MatrixApplication.IsTypeAllowed(appType);
    }
}
