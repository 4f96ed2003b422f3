using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Matrix.Workstation.ExternalApplications
{
    /// <summary> A process manager. </summary>
    internal sealed class ProcessManager
    {
        /// <summary> Query if the matching application is running. </summary>
        /// <param name="fileName"> The name of the file. </param>
        /// <returns> True if running, false if not. </returns>
        public bool IsRunning(string fileName)
        {
            return GetProcess(fileName) != null;
        }

        /// <summary> Starts the application. </summary>
        /// <param name="filePath">     The file path. </param>
        /// <param name="arguments"> The parameters. </param>
        public void Start(string filePath, string arguments)
        {
            Process.Start(
                new ProcessStartInfo(filePath, arguments) { WorkingDirectory = Path.GetDirectoryName(filePath) ?? string.Empty });
        }

        /// <summary> Shows the specified window. </summary>
        /// <remarks> Only "top-level" windows can be activated. </remarks>
        /// <param name="fileName"> The name of the file. </param>
        /// <returns> True if the window was shown, false otherwise </returns>
        public bool Show(string fileName)
        {
            // Returns false when no matching process exists or its main window could not be
            // restored.
            var process = GetProcess(fileName);

            return process != null && process.RestoreMainWindow();
        }

        private static Process GetProcess(string fileName)
        {
            // Process names have no extension, so "Tool.exe" is matched as "Tool".
            string fileNameNoExt = Path.GetFileNameWithoutExtension(fileName) ?? fileName;

            // Substring match: "Tool" also matches "ToolHelper", and the first match found wins.
            return Process.GetProcesses().FirstOrDefault(p => p.ProcessName.Contains(fileNameNoExt));
        }
    }
}
