/*
 * Wraps the working Matrix system folder and the file system that holds it. SaveAs moves the
 * working folder under the live data folder as System-<campus name>, picks a free name and writes
 * the name into the system's data file. The other members pass straight through to the file
 * system.
 */
using System;
using Matrix.Common;
using System.IO;

namespace Matrix.IncidentMonitorDataMigration
{
    internal sealed class MatrixSystemDirectory
    {
        public MatrixSystemDirectory(string rootDirectory, IMatrixFileSystem fileSystem)
        {
            WorkingSystem = fileSystem.GetSystemDirectory(rootDirectory);
            FileSystem = fileSystem;
        }

        public string SaveAs(string campusName)
        {
            // Names are cut to 40 characters. While System-<name> exists, a suffix is added to the
            // current name, so a taken "North" becomes "North (2)", and if that is taken too,
            // "North (2) (3)".
            campusName = (campusName).TrimLength(40);

            string originalDirectory = WorkingSystem.Directory;

            if(string.IsNullOrEmpty(campusName))
            {
                // An empty name is replaced by a GUID written as 32 hex digits without hyphens.
                campusName = System.Guid.NewGuid().ToString("N");
            }
            int i = 2;
            while(FileSystem.LiveData.ContainsDirectory($"System-{campusName}"))
            {
                campusName = $"{campusName.TrimLength(37 - i.ToString().Length)} ({i})";
                i++;
            }

            string newDirectory = FileSystem.LiveData.GetDirectoryPath($"System-{campusName}");
            string result;
            try
            {
                result = newDirectory;
                Directory.Move(originalDirectory, newDirectory);
            }
            catch
            {
                // If the move fails, the original folder is kept and returned.
                result = originalDirectory;
            }

            // Reads the data file in the folder that holds the system now (WorkingSystem's path was
            // resolved before the move); the description is written whether or not the move succeeded.
            MatrixDataFile matrixDatafile = new MatrixDataFile(FileSystem.GetSystemDirectory(result).MatrixDataFile);
            MatrixData data = matrixDatafile.Read();
            data.SystemDescription = campusName;
            matrixDatafile.Write(data);

            return result;
        }

        private IMatrixFileSystem FileSystem { get; }
        public ISystemDirectory WorkingSystem { get; }
        public string ApplicationDirectory => FileSystem.Pc.CurrentAssemblyDirectory;

        public bool FileExists(string file) => FileSystem.FileExists(file);
        public void CopyFile(string source, string destination, bool overwrite = false) => FileSystem.CopyFile(source, destination, overwrite);
    }
}
