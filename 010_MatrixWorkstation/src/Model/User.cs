using System.Collections.Generic;
using Matrix.Common;
using Matrix.Common.Interop.LdcSharedKernel;

namespace Matrix.Workstation
{
    /// <summary>
    /// An operator of the workstation and what they are allowed to do.
    /// </summary>
    public sealed class User : ILoginServiceUser
    {
        public User(DbUser user, IEnumerable<int> securityOptions)
        {
            Id = user.UserKey;
            Name = user.FirstName;
            PasswordAlgorithm = user.PasswordAlgorithm;
            PasswordHash = user.PasswordHash;
            Permissions = new UserPermissions(securityOptions);
        }

        public int Id { get; }

        public string Name { get; }

        /// <summary>The name as logs and messages show it.</summary>
        public string NameFml => Name;

        public int PasswordAlgorithm { get; set; }

        public string PasswordHash { get; set; }

        public UserPermissions Permissions { get; }
    }

    /// <summary>
    /// The security options granted to a user.
    /// </summary>
    public sealed class UserPermissions
    {
        public UserPermissions(IEnumerable<int> securityOptions)
        {
            SecurityOptions = new HashSet<int>(securityOptions);
        }

        private HashSet<int> SecurityOptions { get; }

        public bool CanConfigureSystem => HasPermission((int)SecurityOptionsEnum.CanConfigureSystem);

        public bool HasPointControl => HasPermission((int)SecurityOptionsEnum.PointControl);

        public bool CanAudioPage => HasPermission((int)SecurityOptionsEnum.AudioPage);

        /// <summary>Option None asks for nothing, so every user has it.</summary>
        public bool HasPermission(int securityOption) => securityOption == (int)SecurityOptionsEnum.None || SecurityOptions.Contains(securityOption);
    }
}
