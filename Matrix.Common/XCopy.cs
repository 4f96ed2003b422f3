using System;
using System.IO;

namespace Matrix.Common
{
    /// <summary>
    /// Copies a folder with all its subfolders and files, overwriting files of the same name, and
    /// reports after each file the part done.
    /// </summary>
    public sealed class XCopy : IDisposable
    {
        public event EventHandler<XCopyProgressEventArgs> ProgressChanged;

        public void Execute(string source, string destination)
        {
            source = source.TrimEnd(Path.DirectorySeparatorChar);
            var files = Directory.GetFiles(source, "*", SearchOption.AllDirectories);
            Directory.CreateDirectory(destination);
            foreach (var directory in Directory.GetDirectories(source, "*", SearchOption.AllDirectories))
            {
                Directory.CreateDirectory(Path.Combine(destination, directory.Substring(source.Length + 1)));
            }

            for (var i = 0; i < files.Length; i++)
            {
                var to = Path.Combine(destination, files[i].Substring(source.Length + 1));
                File.Copy(files[i], to, true);
                ProgressChanged?.Invoke(this, new XCopyProgressEventArgs((i + 1) * 100 / files.Length, files[i], to));
            }
        }

        public void Dispose()
        {
            ProgressChanged = null;
        }
    }

    public sealed class XCopyProgressEventArgs : EventArgs
    {
        public XCopyProgressEventArgs(int percent, string from, string to)
        {
            Percent = percent;
            From = from;
            To = to;
        }

        /// <summary>The part of the files copied, in percent.</summary>
        public int Percent { get; }

        /// <summary>The file just copied, and its copy.</summary>
        public string From { get; }

        public string To { get; }
    }
}
