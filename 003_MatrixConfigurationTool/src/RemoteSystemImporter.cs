/*
 * Fills the local configuration workspace by pulling each system folder from a remote machine over
 * FileTransport, addressed by the given IP bytes. Import holds the configuration mutex for the
 * whole run and fetches the folders in a fixed order: root, icons, images, sounds, videos,
 * documents, then backgrounds. It stops at the first folder that fails. The copied database's
 * version is checked last. Once the mutex is taken, the import disabler runs and the mutex is
 * released whatever the outcome.
 */
using System;
using Matrix.Common;
using Matrix.Common.Data.Initialization;
using Matrix.Common.Interop.LdcSharedKernel;

namespace Matrix.ConfigurationTool
{
    internal sealed class RemoteSystemImporter
    {
        public RemoteSystemImporter(IMatrixFileSystem fileSystem)
        {
            FileSystem = fileSystem;
        }

        private IMatrixFileSystem FileSystem { get; }

        public DataLoadResult Import(IProgressReporter progressMonitor, byte[] ipAddress)
        {
            var mutex = new MatrixConfigurationSystemMutex();
            // Try does not wait: if the configuration mutex is held elsewhere this returns Failed
            // before the try block, so the finally block does not run.
            if (!mutex.Try())
            {
                return DataLoadResult.Failed;
            }

            try
            {
                //Make sure the local config directories exist
                FileSystem.ConfigurationSystem.CreateSubDirectories();

                //Get a source directory object we can use
                var sourceDir = FileSystem.GetSystemDirectory(@"\System\");

                // The transport uses the IP bytes and AppType.SystemService; each remote folder
                // path comes from sourceDir, built from the fixed path \System\, and unlike the
                // local importer the configuration workspace is not cleared first.
                var ft = new FileTransport(ipAddress, AppType.SystemService, null);

                //recieve update status on directory transfer
                ft.ProgressChanged += (sender, e) => progressMonitor.SetProgress(e.PercentComplete);

                //Copy the Root
                progressMonitor.SetStatus(TranslatorExtensions.Translate("Root Folder", 6321 /* Root Folder */));

                // A false result returns Failed at once, leaving earlier folders copied and later
                // ones unfetched, while the finally block still runs.
                if (!ft.GetDirectory(sourceDir.Directory, FileSystem.ConfigurationSystem.Directory))
                {
                    return DataLoadResult.Failed;
                }

                //Copy Icons
                progressMonitor.SetStatus(TranslatorExtensions.Translate("Icons", 6326 /* Icons */));

                // Buttons, DeviceIcons and Labels are all reported under the single Icons status.
                if (!ft.GetDirectory(sourceDir.Buttons.Directory, FileSystem.ConfigurationSystem.Buttons.Directory))
                {
                    return DataLoadResult.Failed;
                }

                if (!ft.GetDirectory(sourceDir.DeviceIcons.Directory, FileSystem.ConfigurationSystem.DeviceIcons.Directory))
                {
                    return DataLoadResult.Failed;
                }

                if (!ft.GetDirectory(sourceDir.Labels.Directory, FileSystem.ConfigurationSystem.Labels.Directory))
                {
                    return DataLoadResult.Failed;
                }

                // Images
                progressMonitor.SetStatus(TranslatorExtensions.Translate("Images", 6325 /* Images */));
                if (!ft.GetDirectory(sourceDir.Images.Directory, FileSystem.ConfigurationSystem.Images.Directory))
                {
                    return DataLoadResult.Failed;
                }
                // Sounds
                progressMonitor.SetStatus(TranslatorExtensions.Translate("Sounds", 6324 /* Sounds */));
                if (!ft.GetDirectory(sourceDir.Audio.Directory, FileSystem.ConfigurationSystem.Audio.Directory))
                {
                    return DataLoadResult.Failed;
                }
                // Videos
                progressMonitor.SetStatus(TranslatorExtensions.Translate("Videos", 6323 /* Videos */));
                if (!ft.GetDirectory(sourceDir.Videos.Directory, FileSystem.ConfigurationSystem.Videos.Directory))
                {
                    return DataLoadResult.Failed;
                }
                // Documents
                progressMonitor.SetStatus(TranslatorExtensions.Translate("Documents", 6322 /* Documents */));
                if (!ft.GetDirectory(sourceDir.Documents.Directory, FileSystem.ConfigurationSystem.Documents.Directory))
                {
                    return DataLoadResult.Failed;
                }
                // Backgrounds
                progressMonitor.SetStatus(TranslatorExtensions.Translate("Backgrounds", 6327 /* Backgrounds */));
                // BackgroundObjects and Backgrounds are both reported under the Backgrounds
                // status.
                if (!ft.GetDirectory(sourceDir.BackgroundObjects.Directory, FileSystem.ConfigurationSystem.BackgroundObjects.Directory))
                {
                    return DataLoadResult.Failed;
                }
                if (!ft.GetDirectory(sourceDir.Backgrounds.Directory, FileSystem.ConfigurationSystem.Backgrounds.Directory))
                {
                    return DataLoadResult.Failed;
                }

                //Validate the Database Version must be done after the database is copied, but before the app is run
                if (!MatrixDBVersion.Verify(FileSystem.ConfigurationSystem.MatrixDbFile, false))
                {
                    return DataLoadResult.VersionError;
                }
            }
            catch (Exception e)
            {
                LoggerProvider.Current.Log(e);
                // Any exception during setup, transfer or verification is logged and reported as
                // Failed.
                return DataLoadResult.Failed;
            }
            finally
            {
                // Runs on every path past the mutex check, including early Failed returns; here
                // the disabler runs before the mutex is released, and it gets a new
                // MatrixFileSystem instead of the injected one.
                new ConfigurationImportDisabler().Run(new MatrixFileSystem());
                mutex.Release();
            }

            // Reached only when every folder was fetched and the version check passed.
            return DataLoadResult.Loaded;
        }
    }
}
