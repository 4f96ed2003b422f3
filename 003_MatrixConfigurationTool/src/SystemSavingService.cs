/*
 * Handles save requests published on the event aggregator, from Initialize (subscribe) until
 * Dispose (unsubscribe). Each DataSaveRequestedEvent carrying true or false saves the data store
 * and regenerates the XML database. True is a plain save and records the last update. False is a
 * save-as: it rebuilds the file revisions and copies the configuration system directory into a
 * LiveData folder named after the system description, under a progress dialog. It then removes the
 * old system folder if the name changed and reports where the data went.
 */
using System;
using System.Windows;
using Matrix.Common;
using Prism.Events;

namespace Matrix.ConfigurationTool
{
    internal sealed class SystemSavingService: IDisposable
    {
        public SystemSavingService(IDataStore         dataStore,
                                   IMatrixFileSystem  fileSystem,
                                   IDialogService     dialogService,
                                   IEventAggregator   eventAggregator)
        {
            DataStore       = dataStore;
            FileSystem      = fileSystem;
            DialogService   = dialogService;
            EventAggregator = eventAggregator;
        }

        public event EventHandler PreviewDataSaveRequested;

        private IDataStore DataStore { get; }

        private IMatrixFileSystem FileSystem { get; }

        private IDialogService DialogService { get; }

        private IEventAggregator EventAggregator { get; }

        public void Dispose()
        {
            EventAggregator.GetEvent<DataSaveRequestedEvent>().Unsubscribe(HandleSaveRequest);
        }

        public void Initialize()
        {
            EventAggregator.GetEvent<DataSaveRequestedEvent>().Subscribe(HandleSaveRequest);
        }

        private void HandleSaveRequest(bool? saved)
        {
            // A null payload means no save; the handler returns without touching the data store.
            if (saved == null)
            {
                return;
            }

            DataStore.SaveMatrixData();

            // Raised after the data store is saved but before the XML file is written from
            // MatrixDb.
            PreviewDataSaveRequested?.Invoke(this, EventArgs.Empty);

            var xmlCreator = new MatrixDatabaseToXmlConverter(FileSystem.ConfigurationSystem.MatrixXmlFile,
                                                              DataStore.MatrixDb,
                                                              FileSystem);
            xmlCreator.CreateDatabase();

            if (saved == true)
            {
                DataStore.SetLastUpdate();
            }
            else
            {
                // We're saving as, rebuild with all the updated info
                FileRevisions.Rebuild(FileSystem.ConfigurationSystem.MatrixDbFile);

                // Make sure SystemDescription no longer has the new name when we're done.
                var oldSystemDescription = (string)null;
                // Only a changed name sets oldSystemDescription. With store name A and data name
                // B, old becomes A, the store switches to B, the copy goes into System-B, and
                // System-A is deleted afterwards. With equal names, old stays null and no deletion
                // happens.
                if (DataStore.MatrixData.SystemDescription != DataStore.SystemDescription)
                {
                    oldSystemDescription            = DataStore.SystemDescription;
                    DataStore.SystemDescription = DataStore.MatrixData.SystemDescription;
                }

                var savePath = Matrix.Common.FileSystem.CombinePaths(FileSystem.LiveData.Directory,
                                                         $"System-{DataStore.MatrixData.SystemDescription}");
                DialogService.ShowProgress(progress =>
                                           {
                                               using var xcopy = new XCopy();
                                               xcopy.ProgressChanged += (_, e) =>
                                                                        {
                                                                            // Dispatcher.Invoke runs SetProgress on the
                                                                            // application's dispatcher thread, whichever thread
                                                                            // raises ProgressChanged. xcopy is disposed when the
                                                                            // lambda returns.
                                                                            Application.Current.Dispatcher.Invoke(() => progress.SetProgress(e.Percent));
                                                                        };
                                               xcopy.Execute(FileSystem.ConfigurationSystem.Directory, savePath);
                                           },
                   "Saving...".Translate(9591));

                // Discard the original System folder in LiveData after the save as has completed
                var sourceSystem = FileSystem.FromMatrixDbFile(FileSystem.CreatePath(FileSystem.LiveData.Directory,
                                                                                     $"System-{oldSystemDescription}",
                                                                                     SystemDirectory.MatrixDbFileName));
                // A failed delete is logged and reported but not rethrown, so the final saved
                // message still appears.
                if (oldSystemDescription != null && sourceSystem.Exists)
                {
                    try
                    {
                        sourceSystem.Delete();
                    }
                    catch (Exception ex)
                    {
                        DialogService.OpenMessage("Unable to delete system directory %1".Translate(10900, oldSystemDescription), "");
                        LoggerProvider.Current.Log(ex.ToString(), isError: true);
                    }
                }

                DialogService.OpenMessage("The data has been saved to %1.".Translate(10724, savePath), "");
            }
        }
    }
}
