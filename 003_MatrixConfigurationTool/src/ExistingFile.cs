/*
 * Describes a file that is already at its final path. Name is the file-name part of that path, and
 * VerifyExistence does nothing with it.
 */
using System.IO;

namespace Matrix.ConfigurationTool
{
    internal sealed class ExistingFile : IFile
    {
        public ExistingFile(string path)
        {
            Path = path;
            Name = System.IO.Path.GetFileName(Path);
        }

        public string Path { get; }

        public string Name { get; }

        public void VerifyExistence()
        {
        }
    }
}
