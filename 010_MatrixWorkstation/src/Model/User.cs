using Matrix.Common;
using Matrix.Common.Interop.LdcSharedKernel;

namespace Matrix.Workstation
{
    /// <summary>
    /// An operator of the workstation and what they are allowed to do.
    /// </summary>
    public sealed class User : ILoginServiceUser
    {
        public User(DbUser user)
        {
            Id = user.UserKey;
            Name = user.FirstName;
            PasswordAlgorithm = user.PasswordAlgorithm;
            PasswordHash = user.PasswordHash;
            Permissions = new UserPermissions(user.SecurityOptions);
            MonitoringProfileId = user.MonitoringProfileKey;
        }

        public int Id { get; }

        public string Name { get; }

        /// <summary>The name as logs and messages show it.</summary>
        public string NameFml => Name;

        public int PasswordAlgorithm { get; set; }

        public string PasswordHash { get; set; }

        public UserPermissions Permissions { get; }

        public int MonitoringProfileId { get; }

        /// <summary>The profile of the events the user monitors; null until the profiles are loaded.</summary>
        public MonitoringProfile MonitoringProfile { get; internal set; }

        /// <summary>The profile of the nodes the user controls; null when it is not loaded.</summary>
        public ControlProfile ControlProfile { get; internal set; }
    }

    /// <summary>
    /// The security options (SecurityOptionsEnum flags) granted to a user.
    /// </summary>
    public sealed class UserPermissions
    {
        public UserPermissions(int securityOptions)
        {
            SecurityOptions = securityOptions;
        }

        private int SecurityOptions { get; }

        public bool CanConfigureSystem => HasPermission((int)SecurityOptionsEnum.ConfigureSystem);

        public bool HasPointControl => HasPermission((int)SecurityOptionsEnum.PointControl);

        public bool CanAudioPage => HasPermission((int)SecurityOptionsEnum.AudioPage);

        /// <summary>Whether the user may view events and their panes (monitor).</summary>
        public bool CanView => HasPermission((int)SecurityOptionsEnum.Monitor);

        public bool HasLocalControl => HasPermission((int)SecurityOptionsEnum.HasLocalControl);

        /// <summary>Whether the user's acknowledge may also acknowledge the field devices.</summary>
        public bool CanFieldAck => HasPermission((int)SecurityOptionsEnum.FieldAcknowledge);

        public bool CanActivate => HasPermission((int)SecurityOptionsEnum.Activate);

        public bool CanDisable => HasPermission((int)SecurityOptionsEnum.Disable);

        public bool CanSilence => HasPermission((int)SecurityOptionsEnum.Silence);

        public bool CanReset => HasPermission((int)SecurityOptionsEnum.Reset);

        public bool CanEvacuate => HasPermission((int)SecurityOptionsEnum.Evacuate);

        public bool CanChangeControlProfile => HasPermission((int)SecurityOptionsEnum.ChangeControlProfile);

        /// <summary>Whether every option of the flags is granted; None asks for nothing.</summary>
        public bool HasPermission(int securityOptions) => (SecurityOptions & securityOptions) == securityOptions;
    }
}
