/*
 * Fills the local configuration workspace by copying a Matrix system directory into it. The source
 * is either the live system or the folder holding a given database file. Import picks the source
 * path and CopyFiles does the work under the configuration mutex, also holding the system mutex
 * while it reads root and background-object files from a live source. Media folders are copied
 * only from a source that is neither the live nor the configuration directory. The result comes
 * from verifying the copied database's version. CopyToLocalConfig copies one folder's file list
 * and reports progress as a percentage.
 */
using System;
using System.IO;
using System.Linq;
using Matrix.Common;
using Matrix.Common.Data.Initialization;
using Matrix.Common.Interop.LdcSharedKernel;
using Matrix.Common.Ui.Views;

namespace Matrix.ConfigurationTool
{
    internal sealed class LocalSystemImporter
    {
        public LocalSystemImporter(IMatrixFileSystem fileSystem)
        {
            FileSystem = fileSystem;
        }

        private IMatrixFileSystem FileSystem { get; }

        /// <summary>
        /// With no path the live system directory is the source; a missing directory shows a
        /// message, any exception is logged, and both end in Failed.
        /// </summary>
        public DataLoadResult Import(IProgressReporter progressMonitor, string matrixDbPath = null)
        {
            if (matrixDbPath == null)
            {
                try
                {
                    //Get the system\directory
                    string copyFrom = FileSystem.LiveSystem.Directory;

                    if (Directory.Exists(copyFrom))
                    {
                        return this.CopyFiles(progressMonitor, copyFrom);
                    }

                    MessageBox.Show(TranslatorExtensions.Translate("The system database could not be found.", 6351));
                }
                catch (Exception e)
                {
                    LoggerProvider.Current.Log(e);
                }
                return DataLoadResult.Failed;
            }

            // A trailing backslash is appended to the file's directory; CopyFiles trims it again
            // when comparing against the configuration directory.
            return this.CopyFiles(progressMonitor, string.Format("{0}\\", FileSystem.GetDirectoryName(matrixDbPath)));
        }

        /// <summary>
        /// Copy files from the live system to the configuration system.  This will 
        /// erase all local files from this computer prior to copying the files over.
        /// </summary>
        private DataLoadResult CopyFiles(IProgressReporter progressMonitor, string source)
        {
            var result = DataLoadResult.Failed;

            var mutex = new MatrixConfigurationSystemMutex();
            // Try does not wait: if the configuration mutex is held elsewhere the import fails at
            // once, and because this returns before the try block, the finally block does not run.
            if (!mutex.Try())
            {
                return DataLoadResult.Failed;
            }

            try
            {
                FileSystem.ConfigurationSystem.CreateSubDirectories();
                // isConfigSource ignores trailing backslashes, but both live-system checks compare
                // the strings exactly, so a live path with a different ending is treated as an
                // outside source.
                var isConfigSource = (source.TrimEnd('\\') == FileSystem.ConfigurationSystem.Directory);
                // localSourceDir marks sources whose media folders are skipped below.
                var localSourceDir = (isConfigSource || source == FileSystem.LiveSystem.Directory);
                var isLiveSource = (source == FileSystem.LiveSystem.Directory);

                // The configuration workspace is cleared before anything is copied, unless it is the
                // source itself, so a failed copy leaves it partly filled or empty.
                if (!isConfigSource)
                {
                    FileSystem.ConfigurationSystem.Clear();
                }
                ISystemDirectory sourceDir = FileSystem.GetSystemDirectory(source);

                progressMonitor.SetStatus(TranslatorExtensions.Translate("Root Folder", 6321 /* Root Folder */));
                var systemMutex = new MatrixSystemMutex();
                // Only a live source is read under the system mutex, held for the root and
                // background-object copies and released in finally even if a copy throws.
                if (isLiveSource)
                {
                    systemMutex.Wait();
                }
                try
                {
                    // Copying the configuration directory onto itself is skipped.
                    if (!isConfigSource)
                    {
                        CopyToLocalConfig(progressMonitor, sourceDir, FileSystem.ConfigurationSystem);
                        CopyToLocalConfig(progressMonitor, sourceDir.BackgroundObjects, FileSystem.ConfigurationSystem.BackgroundObjects);
                    }
                }
                finally
                {
                    if (isLiveSource)
                    {
                        systemMutex.Release();
                    }
                }

                // Icons, backgrounds, images, sounds, videos and documents are copied only from an
                // outside source, such as the folder of a database file passed to Import.
                if (!localSourceDir)
                {
                    progressMonitor.SetStatus(TranslatorExtensions.Translate("Icons", 6326 /* Icons */));
                    CopyToLocalConfig(progressMonitor, sourceDir.Buttons, FileSystem.ConfigurationSystem.Buttons);
                    CopyToLocalConfig(progressMonitor, sourceDir.DeviceIcons, FileSystem.ConfigurationSystem.DeviceIcons);
                    CopyToLocalConfig(progressMonitor, sourceDir.Labels, FileSystem.ConfigurationSystem.Labels);

                    progressMonitor.SetStatus(TranslatorExtensions.Translate("Backgrounds", 6327 /* Backgrounds */));
                    CopyToLocalConfig(progressMonitor, sourceDir.Backgrounds, FileSystem.ConfigurationSystem.Backgrounds);

                    progressMonitor.SetStatus(TranslatorExtensions.Translate("Images", 6325 /* Images */));
                    CopyToLocalConfig(progressMonitor, sourceDir.Images, FileSystem.ConfigurationSystem.Images);

                    progressMonitor.SetStatus(TranslatorExtensions.Translate("Sounds", 6324 /* Sounds */));
                    CopyToLocalConfig(progressMonitor, sourceDir.Audio, FileSystem.ConfigurationSystem.Audio);

                    progressMonitor.SetStatus(TranslatorExtensions.Translate("Videos", 6323 /* Videos */));
                    CopyToLocalConfig(progressMonitor, sourceDir.Videos, FileSystem.ConfigurationSystem.Videos);

                    progressMonitor.SetStatus(TranslatorExtensions.Translate("Documents", 6322 /* Documents */));
                    CopyToLocalConfig(progressMonitor, sourceDir.Documents, FileSystem.ConfigurationSystem.Documents);
                }

                // Loaded when the copied database passes the version check, VersionError when it
                // does not; an exception thrown earlier skips this line and leaves Failed.
                result = MatrixDBVersion.Verify(FileSystem.ConfigurationSystem.MatrixDbFile, true) ? DataLoadResult.Loaded : DataLoadResult.VersionError;
            }
            catch (Exception e)
            {
                LoggerProvider.Current.Log(e);
            }
            finally
            {
                // Runs on success and failure alike, after the configuration mutex is released,
                // and uses a new MatrixFileSystem rather than the injected one.
                mutex.Release();
                new ConfigurationImportDisabler().Run(new MatrixFileSystem());
            }

            return result;
        }

        private static void CopyToLocalConfig(IProgressReporter progressMonitor, IFileSystemDirectory sourceFileCollection, IFileSystemDirectory destinationFileCollection)
        {
            // A missing source folder is skipped without error or progress report.
            if (sourceFileCollection.Exists)
            {
                // The files are collected into a list first so Count is fixed while the percentage
                // is computed.
                var fileList = sourceFileCollection.GetFiles(false).ToList();

                int count = 0;
                fileList.ForEach(file =>
                {
                    destinationFileCollection.AddFile(file, false);
                    // Progress is the integer percent of files done: with 3 files it reports 33,
                    // 66, 100; an empty folder never runs the lambda, so the division never sees a
                    // zero Count.
                    progressMonitor.SetProgress(++count * 100 / fileList.Count);
                });
            }
        }
    }
}
