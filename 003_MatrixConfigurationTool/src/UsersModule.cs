using JetBrains.Annotations;
using Matrix.Common;

namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// Builds the login service on the data store and the dialog service, so DataModule and
    /// ModularizationModule must be initialized first.
    /// </summary>
    internal sealed class UsersModule : IModule
    {
        public UsersModule(DataModule data, ModularizationModule modularization)
        {
            Data = data;
            Modularization = modularization;
        }

        [NotNull] private DataModule Data { get; }
        [NotNull] private ModularizationModule Modularization { get; }
        [CanBeNull] public IUserLoginService UserLoginService { get; private set; }

        public void Initialize()
        {
            UserLoginService = new UserLoginService(Data.DataStore, Modularization.DialogService, Data.MatrixFileSystem);
        }

        public void Dispose()
        {
        }
    }
}
