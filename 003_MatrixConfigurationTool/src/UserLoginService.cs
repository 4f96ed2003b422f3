/*
 * Logs a user in, either silently from the system data file or through the login dialog.
 */
using JetBrains.Annotations;
using Matrix.Common;
using Matrix.Common.Db;

namespace Matrix.ConfigurationTool
{
    internal sealed class UserLoginService : IUserLoginService
    {
        public UserLoginService(IDataStore dataStore, IDialogService dialogService, IMatrixFileSystem fileSystem)
        {
            DataStore = dataStore;
            DialogService = dialogService;

            SystemDataFile = new SystemDataFile(fileSystem.LiveData.SystemDataFile);
        }

        [NotNull] private IDataStore DataStore { get; }
        [NotNull] private IDialogService DialogService { get; }
        [NotNull] private SystemDataFile SystemDataFile { get; }

        public bool Login(bool useSystemLogIn)
        {
            // The file is read again on each call. When system login is requested and flag 1024 is
            // set, the dialog is skipped.
            if (useSystemLogIn && SystemDataFile.Read().UserSecurityLevel.HasFlag(1024))
            {
                return true;
            }

            // The login counts as successful when the dialog returns a non-null result.
            return DialogService.OpenLogin(DataStore.MatrixDb) != null;
        }
    }
}
