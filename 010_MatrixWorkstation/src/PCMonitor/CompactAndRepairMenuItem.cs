/*
 * Menu entry that compacts and repairs the system database. Only users who may configure the
 * system can see it. When run, it takes the system mutex, compacts the database through an
 * application restart, and then releases the mutex.
 */
using System;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Workstation.ViewModels;
using Matrix.Workstation.Users;


namespace Matrix.Workstation.PCMonitor
{
    internal sealed class CompactAndRepairMenuItem : MenuItemViewModel
    {
        public CompactAndRepairMenuItem(IUserLoginService userLoginService, IFactory<IDaoDatabase> matrixDatabaseFactory, MatrixSystemMutex matrixSystemMutex, IMessageDialog messageDialog)
            : base("Compact and Repair System Data".Translate())
        {
            MatrixDatabaseFactory = matrixDatabaseFactory;
            MatrixSystemMutex = matrixSystemMutex;
            MessageDialog = messageDialog;

            userLoginService.UserChanged.Subscribe(user =>
            {
                // Visibility is recomputed from the service's current user on every user change.
                IsVisible = userLoginService.User.Permissions.CanConfigureSystem;
            });
        }

        private IFactory<IDaoDatabase> MatrixDatabaseFactory { get; }

        private MatrixSystemMutex MatrixSystemMutex { get; }

        private IMessageDialog MessageDialog { get; }

        protected override void Execute()
        {
            // If Try(2000) does not obtain the mutex, nothing is compacted and a failure message
            // is shown with an empty title.
            if (MatrixSystemMutex.Try(2000))
            {
                try
                {
                    // execute the compact and restart
                    AppExecution.Current.Restart(() =>
                    {
                        using (var database = MatrixDatabaseFactory.Create())
                        {
                            database.Compact(true, MatrixDb.MatDBPwd);
                        }
                    });
                }
                finally
                {
                    MatrixSystemMutex.Release();
                }
            }
            else
            {
                MessageDialog.OpenMessage("Failed to compact and repair the system data".Translate(), "");
            }
        }
    }
}
