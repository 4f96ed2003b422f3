/*
 * Builds a plain-text report about the local machine. The report holds the current time, machine
 * name, OS, CPU and RAM, then licence details chosen by the hardware key state. It ends with the
 * file version of every .exe and then every .dll under the suite directory and its subfolders. The
 * result is returned as one string, and the caller decides where to save it.
 */
namespace Matrix.Workstation.PCMonitor
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Text;
    using Microsoft.VisualBasic.Devices;
    using Matrix.Common;
    using Matrix.Common.Db;
    using Matrix.Common.Interop.LdcSharedKernel;

    internal sealed class PCReportGenerator : IPCReportGenerator
    {
        public PCReportGenerator(IMatrixFileSystem fileSystem, IMstStatDB mstStatDb, IHardwareKey hardwareKey)
            => (this.FileSystem, this.HardwareKey, this.MstStatDb) = (fileSystem, hardwareKey, mstStatDb);

        private IHardwareKey HardwareKey { get; }

        private IMatrixFileSystem FileSystem { get; }

        private IMstStatDB MstStatDb { get; }

        public string Generate()
        {
            var stringBuilder = new StringBuilder();
            // The time is local, in a fixed pattern. The AM/PM designator comes from the current
            // culture.
            stringBuilder.AppendLine(DateTime.Now.ToString("M/d/yyyy h:mm:ss tt"));
            stringBuilder.AppendLine();
            stringBuilder.AppendLine($"Computer Name:  {Environment.MachineName}");
            stringBuilder.AppendLine($"Operating System:  {Environment.OSVersion.VersionString}");
            stringBuilder.AppendLine($"OS Version:  {Environment.OSVersion.VersionString}");
            stringBuilder.AppendLine($"CPU:  {Kernel.SystemInfo.GetProcessorName()}");
            stringBuilder.AppendLine($"RAM:  { GetComputerRam()}");

            // INVALID_LICENSE and MISSING_KEY print the same "MISSING" line. Any other non-valid
            // state prints "CAN NOT FIND LICENSE".
            switch (this.HardwareKey.State)
            {
                case KeyEnumState.KEYST_VALID:
                    // If GetBrand returns null, brand is null and the line shows nothing after the
                    // tab, because interpolating null gives an empty string.
                    var brand = this.MstStatDb.GetBrand((int)this.HardwareKey.Brand)?.Description.DefaultIfEmpty("Unknown");
                    var issueDate = this.HardwareKey.IssueDate.ToDateTime().ToString("MM/dd/yyyy");
                    stringBuilder.AppendLine($"Registration Name:  \t{this.HardwareKey.RegisteredOwner}");
                    stringBuilder.AppendLine($"Installation Name:  \t{this.HardwareKey.Installation}");
                    stringBuilder.AppendLine($"Serial Number:  \t{this.HardwareKey.SerialNumber}");
                    stringBuilder.AppendLine($"Licensed Brand:  \t{brand}");
                    stringBuilder.AppendLine($"Issue Date:  \t{issueDate}");
                    break;
                case KeyEnumState.KEYST_INVALID_LICENSE:
                    stringBuilder.AppendLine("****LICENSE IS MISSING****");
                    break;
                case KeyEnumState.KEYST_MISSING_KEY:
                    stringBuilder.AppendLine("****LICENSE IS MISSING****");
                    break;
                default:
                    stringBuilder.AppendLine("****CAN NOT FIND LICENSE****");
                    break;
            }

            stringBuilder.AppendLine();
            // Executables are listed before libraries. Each group keeps the order that
            // Directory.GetFiles returns, including files in subfolders.
            foreach (var file in Directory.GetFiles(this.FileSystem.Matrix.Directory, "*.exe", SearchOption.AllDirectories).ToList())
            {
                stringBuilder.AppendLine($"{Path.GetFileName(file)}: \t\t{GetFileVersion(file)}");
            }

            foreach (var file in Directory.GetFiles(this.FileSystem.Matrix.Directory, "*.dll", SearchOption.AllDirectories).ToList())
            {
                stringBuilder.AppendLine($"{Path.GetFileName(file)}: \t\t{GetFileVersion(file)}");
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// TotalPhysicalMemory is in bytes, so this gives kilobytes with integer division. For
        /// example, 8,589,934,592 bytes becomes 8,388,608.
        /// </summary>
        private static ulong GetComputerRam()
            => new ComputerInfo().TotalPhysicalMemory / 1024;

        private static string GetFileVersion(string file)
        {
            var fileVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(file);
            // The four version parts are joined with dots, for example 1.2.3.4. A file without
            // version information reports 0.0.0.0.
            return $"{fileVersion.FileMajorPart}.{fileVersion.FileMinorPart}.{fileVersion.FileBuildPart}.{fileVersion.FilePrivatePart}";
        }
    }
}
