/*
 * Finds the parts of a legacy campus folder under a chosen root: the Floorplans, Resources and
 * Datasheets subfolders and the database file. Verify checks only that the Floorplans folder and
 * the database file exist. It returns false when either is missing or when any exception is
 * thrown.
 */
using System;
using System.IO;
using System.Linq;
using Matrix.Common;

namespace Matrix.IncidentMonitorDataMigration
{
    internal sealed class IncidentMonitorDataDirectory
    {
        public IncidentMonitorDataDirectory(string rootDirectory)
        {
            RootDirectory = rootDirectory;
        }

        public string RootDirectory { get; }

        public bool Verify()
        {
            try
            {
                if (!Directory.Exists(FloorplansDirectory))
                {
                    return false;
                }

                if (!File.Exists(DatabaseFilePath))
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }


            return true;
        }

        public string DatabaseFilePath
        {
            get
            {
                // Uses the root's last folder name, so root C:\Legacy\CampusA gives
                // C:\Legacy\CampusA\data\CampusA\fit.mdb. A trailing separator is ignored because
                // empty entries are removed.
                string directoryName = RootDirectory.Split(new[] { Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries).Last();
                return FileSystem.CombinePaths(RootDirectory, "data", directoryName, "fit.mdb");
            }
        }

        public string FloorplansDirectory => FileSystem.CombinePaths(RootDirectory, "Floorplans");
        public string ResourcesDirectory => FileSystem.CombinePaths(RootDirectory, "Resources");
        public string DatasheetsDirectory => FileSystem.CombinePaths(RootDirectory, "Datasheets");
    }
}
