using System;
using Matrix.Common;
using Matrix.Workstation.Users;

namespace Matrix.Workstation.ExternalApplications
{
    /// <summary> An external application module. </summary>
    /// <seealso cref="T:System.IDisposable"/>
    /// <seealso cref="T:Matrix.Common.IModule"/>
    internal sealed class ExternalApplicationModule : IModule, IDisposable
    {
        /// <summary> Initializes a new instance of the <see cref="ExternalApplicationModule" /> class. </summary>
        /// <param name="modularization"> The modularization module. </param>
        /// <param name="data">           The long-lived data module. </param>
        /// <param name="user">           The user module. </param>
        public ExternalApplicationModule(
            ModularizationModule modularization,
            DataModule data,
            UserModule user)
        {
            Modularization = modularization;
            Data = data;
            User = user;
        }

        private ModularizationModule Modularization { get; }

        private DataModule Data { get; }

        private UserModule User { get; }

        /// <inheritdoc />
        void IModule.Initialize()
        {
            // One process manager is shared by all menu items this module registers.
            var processManager = new ProcessManager();

            Modularization.ViewModelLocator.Register(
                new ConfigurationToolMenuItem(Data.MatrixFileSystem, processManager, User.UserLoginService));

            // The VeriFire entries are only offered when the system configuration allows the NFN
            // gateway.
            if (Data.SystemConfiguration.AllowNfnGateway)
            {
                Modularization.ViewModelLocator.Register(
                    new VeriFire1020MenuItem(Data.MatrixFileSystem, processManager, User.UserLoginService));

                Modularization.ViewModelLocator.Register(
                    new VeriFireToolsMenuItem(Data.MatrixFileSystem, processManager, User.UserLoginService));
            }
        }

        /// <inheritdoc />
        public void Dispose()
        {
        }
    }
}
