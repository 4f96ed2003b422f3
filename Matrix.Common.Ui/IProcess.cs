using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Matrix.Common.Ui
{
    /// <summary>
    /// Starts programs and documents and finds running programs.
    /// </summary>
    public interface IProcess
    {
        /// <summary>Opens the file: a program runs, a document opens in its program.</summary>
        void Start(string file);

        /// <summary>Whether a process of the program's name (a path or "name.exe") runs.</summary>
        bool IsProcessRunning(string file);
    }

    public sealed class ProcessWrapper : IProcess
    {
        public void Start(string file) => Process.Start(file);

        public bool IsProcessRunning(string file)
            => Process.GetProcessesByName(Path.GetFileNameWithoutExtension(file)).Any();
    }
}
