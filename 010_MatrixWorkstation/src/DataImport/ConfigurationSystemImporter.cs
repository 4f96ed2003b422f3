/*
 * Copies a configuration system's database file and then every file listed under its directory
 * into the live system, reporting progress as it goes. It then records revisions for the copied
 * files in the new database and resets the event printer's monitoring profile if the imported
 * configuration no longer has it. Import holds the configuration system mutex for the whole run
 * and releases it in finally. Any exception becomes a failure report and a false return.
 * ImportFile is the per-file step used for the database and for each listed file.
 */
using System.IO;
using System.Linq;
using Matrix.Common;

namespace Matrix.Workstation.DataImport
{
    /// <summary>
    /// Proceess to restore configuration system import files.
    /// </summary>
    internal sealed class ConfigurationSystemImporter : ISystemImporter
    {
        public ConfigurationSystemImporter(
            MatrixConfigurationSystemMutex mutex, 
            IMatrixFileSystem fileSystem,
            Common.Ui.IDispatcher dispatcher, 
            IFactory<IMatrixDB> matrixDbFactory, 
            Common.Db.IWorkstationDB workstationDb)
        {
            Mutex = mutex;
            FileSystem = fileSystem;
            Dispatcher = dispatcher;
            MatrixDbFactory = matrixDbFactory;
            WorkstationDb = workstationDb;
        }


        private Common.Db.IWorkstationDB WorkstationDb { get; }
        private MatrixConfigurationSystemMutex Mutex { get; }
        private IMatrixFileSystem FileSystem { get; }
        private Common.Ui.IDispatcher Dispatcher { get; }
        private IFactory<IMatrixDB> MatrixDbFactory { get; }

        /// <summary>
        /// Returns true only if every step completes. A missing database file, a failed copy, or an
        /// exception inside the dispatcher callback all end in the catch below and give false.
        /// </summary>
        public bool Import(IImportStatusReporter importStatusReporter)
        {
            //Only one thread can modify the MatrixDb at a time
            //block till the previos import is completed.
            Mutex.Wait();
            try
            {
                importStatusReporter.OnStarted("Configuration Tool".Translate());
                
                var configurationSystem = FileSystem.LiveData.ConfigurationSystem;

                // The database file goes first. If it is absent or its copy fails, nothing else is
                // copied, and the thrown exception is turned into a failure report by the catch.
                if (!FileSystem.FileExists(configurationSystem.MatrixDbFile) ||
                    (!ImportFile(configurationSystem.MatrixDbFile, FileSystem.LiveSystem.MatrixDbFile)))
                    throw new FileNotFoundException();

                // Materialized into a list because it is walked twice: once to copy, and again to
                // record revisions.
                var files = FileSystem.GetFiles(configurationSystem.Directory, "*.*", true).ToList();

                files.ForEachWithProgress(
                    file =>
                    {
                        // The destination keeps the path below the source directory; for example,
                        // source directory C:\Cfg and file C:\Cfg\sub\a.ini give the remainder
                        // \sub\a.ini under the live directory. The first failing copy aborts the
                        // loop, and files copied before it stay in place.
                        if (!ImportFile(file,
                            FileSystem.CreatePath(
                                FileSystem.LiveSystem.Directory, file.Substring(configurationSystem.Directory.Length))))
                            throw new IOException();
                    },
                    (Percentage) => importStatusReporter.Report(Percentage)
                    );
                // Database updates run through Dispatcher.Invoke. The database opened here is
                // disposed before Invoke returns.
                Dispatcher.Invoke(() =>
                {
                    using (var matrixDb = MatrixDbFactory.Create())
                    {
                        var fileRevisions = new FileRevisions(matrixDb);
                        // The extra +1 drops the separator, so revisions are keyed by relative
                        // paths such as sub\a.ini.
                        fileRevisions.AddOrUpdate(
                            files.Select(file => file.Substring(configurationSystem.Directory.Length + 1)));
                        Common.Db.Printer printer = WorkstationDb.GetPrinter();
                        // If the imported database has no monitoring profile matching the
                        // printer's key, the printer is rewritten with the default profile id,
                        // keeping its disabled flag and output format.
                        if (!matrixDb.GetMonitoringProfileList().Any((DbMonitoringProfile x) => (x.MonitoringProfileKey == printer.MonitoringProfileKey)))
                        {
                            WorkstationDb.Write(new Common.Db.Printer(printer.Disabled, (int?)DbUser.DefaultMonitoringProfileId, printer.OutputFormatName));
                            // Only the concrete ImportStatusReporter can take adviser events; any
                            // other reporter implementation does not get this message.
                            if (importStatusReporter is ImportStatusReporter)
                            {
                                ((ImportStatusReporter)importStatusReporter).AddAdviserEvents("The event printer monitoring Profile is deleted from the configuration.".Translate());
                            }
                        }
                    }
                }
                );
                importStatusReporter.OnSuccess();
                return true;
            }
            catch
            {
                importStatusReporter.OnFailure("Import failed. Please verify that the import source is available.".Translate());
            }
            finally
            {
                Mutex.Release();
            }
            return false;
        }

        private bool ImportFile(string source, string destination)
        {
            // delete read only files :
            try
            {
                // Delete errors, such as a missing destination, are ignored. If the file still
                // exists afterwards, the copy below with overwrite false fails and the method
                // returns false.
                FileSystem.DeleteFile(destination);
            }
            catch
            {
            }
            // import files
            try
            {
                FileSystem.CopyFile(source, destination, false);
                // Clearing all attributes, including read-only, leaves the copied file deletable
                // by the next import.
                FileSystem.SetAttributes(destination, 0);
            }
            catch
            {
                return false;
            }
            return true;

        }
    }
}
