/*
 * Copies the system directory that another workstation's file server offers into the live system's
 * directory through the file transport. It reports the start, the progress and the outcome to the
 * reporter.
 */
using Matrix.Common;

namespace Matrix.Workstation.DataImport
{
    /// <summary>
    /// Imports the live system of another workstation, which its file server offers as \System\.
    /// </summary>
    internal sealed class RemoteSystemImporter : ISystemImporter
    {
        public RemoteSystemImporter(IMatrixFileSystem fileSystem, FileTransport fileTransport)
        {
            FileSystem = fileSystem;
            FileTransport = fileTransport;
        }

        private IMatrixFileSystem FileSystem { get; }

        private FileTransport FileTransport { get; }

        public bool Import(IImportStatusReporter importStatusReporter)
        {
            importStatusReporter.OnStarted("Workstation".Translate());
            // The transport's progress percentages are passed on to the reporter while the
            // directory is copied.
            FileTransport.ProgressChanged += (sender, e) => importStatusReporter.Report(e.PercentComplete);

            var source = FileSystem.GetSystemDirectory(@"\System\");
            // A false answer from the transport ends the import as failed, and nothing is retried.
            if (!FileTransport.GetDirectory(source.Directory, FileSystem.LiveSystem.Directory))
            {
                importStatusReporter.OnFailure("Import failed. Please verify that the import source is available.".Translate());
                return false;
            }

            importStatusReporter.OnSuccess();
            return true;
        }
    }
}
