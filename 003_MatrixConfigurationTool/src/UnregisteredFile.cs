/*
 * Describes a file not yet in its destination directory. VerifyExistence adds it there under Name,
 * which defaults to the file-name part of the path.
 */
using System.IO;
using Matrix.Common;

namespace Matrix.ConfigurationTool
{
    internal sealed class UnregisteredFile : IFile
    {
        public UnregisteredFile(string path, IFileSystemDirectory destination, string name = null)
        {
            Path = path;
            Destination = destination;
            Name = name ?? System.IO.Path.GetFileName(path);
        }

        private IFileSystemDirectory Destination { get; }

        public string Path { get; }

        public string Name { get; }

        public void VerifyExistence()
        {
            // Each call adds the file again; nothing is remembered between calls.
            Destination.AddFile(Path, Name, true);
        }
    }
}
