/*
 * Gathers the suite's folder layout and file operations behind IMatrixFileSystem. The constructor
 * builds the Applications, LiveData, Pc and Matrix folder objects from MatrixApplication's paths,
 * and the live and configuration systems are reached through LiveData. The remaining members pass
 * straight through to the System.IO File, Path and Directory calls.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Matrix.Common
{
    /// <summary>
    /// The folders and files of the suite's installation and data.
    /// </summary>
    public class MatrixFileSystem : IMatrixFileSystem
    {
        /// <summary>
        /// The root paths are read once here, so an instance built before
        /// MatrixApplication.RootPath is changed keeps the old folders.
        /// </summary>
        public MatrixFileSystem()
        {
            Applications = new ApplicationsDirectory(Path.Combine(MatrixApplication.RootPath, "Applications"));
            LiveData = new LiveDataDirectory(MatrixApplication.RootDataPath);
            Pc = new PcDirectory();
            Matrix = new MatrixDirectory(MatrixApplication.RootPath);
        }

        /// <summary>
        /// The security log database, kept in the user's local application data.
        /// </summary>
        public static string SecurityLogDbPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Honeywell", "Matrix", "Databases", "SecurityLog.mdb");

        public ApplicationsDirectory Applications { get; }

        /// <summary>
        /// The data of this PC: its systems, one folder each, and the programs' own files.
        /// </summary>
        public LiveDataDirectory LiveData { get; }

        public PcDirectory Pc { get; }

        public MatrixDirectory Matrix { get; }

        /// <summary>
        /// Comes from the LiveData built at construction.
        /// </summary>
        public ISystemDirectory LiveSystem => LiveData.LiveSystem;

        /// <summary>
        /// The system that the Configuration Tool edits.
        /// </summary>
        public ISystemDirectory ConfigurationSystem => LiveData.ConfigurationSystem;

        public string CreatePath(string directory, params string[] names)
        {
            return directory.CombinePaths(names);
        }

        public ISystemDirectory GetSystemDirectory(string directory)
        {
            return new SystemDirectory(directory);
        }

        /// <summary>
        /// Any folder is treated as a live data folder.
        /// </summary>
        public IDataDirectory GetDataDirectory(string directory)
        {
            return new LiveDataDirectory(directory);
        }

        /// <summary>
        /// The system's folder is the folder holding the database file: C:\Data\Sys1\db.mdb gives
        /// C:\Data\Sys1.
        /// </summary>
        public ISystemDirectory FromMatrixDbFile(string matrixDbFile)
        {
            return GetSystemDirectory(Path.GetDirectoryName(matrixDbFile));
        }

        public bool FileExists(string file)
        {
            return File.Exists(file);
        }

        public string GetDirectoryName(string path)
        {
            return Path.GetDirectoryName(path);
        }

        public string GetFileName(string path)
        {
            return Path.GetFileName(path);
        }

        public string GetFileNameWithoutExtension(string path)
        {
            return Path.GetFileNameWithoutExtension(path);
        }

        /// <summary>
        /// With overwrite left false, File.Copy throws when the destination already exists.
        /// </summary>
        public void CopyFile(string source, string destination, bool overwrite = false)
        {
            File.Copy(source, destination, overwrite);
        }

        public void DeleteFile(string file)
        {
            File.Delete(file);
        }

        /// <summary>
        /// File.Move throws when the destination already exists.
        /// </summary>
        public void MoveFile(string source, string destination)
        {
            File.Move(source, destination);
        }

        public void SetAttributes(string file, FileAttributes attributes)
        {
            File.SetAttributes(file, attributes);
        }

        /// <summary>
        /// Directory.GetFiles returns full paths, gathered before this returns; recursive also
        /// searches every subfolder.
        /// </summary>
        public IEnumerable<string> GetFiles(string directory, string searchPattern, bool recursive)
        {
            return Directory.GetFiles(directory, searchPattern, recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
        }

        public Stream Create(string file)
        {
            return File.Create(file);
        }

        public void WriteText(string file, string text)
        {
            File.WriteAllText(file, text);
        }

        public void CreateDirectory(string directory)
        {
            Directory.CreateDirectory(directory);
        }

        /// <summary>
        /// A missing folder is no error; an existing one is deleted with all its contents.
        /// </summary>
        public void DeleteDirectory(string directory)
        {
            if (Directory.Exists(directory))
                Directory.Delete(directory, true);
        }
    }
}
