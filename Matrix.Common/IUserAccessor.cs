using System.Collections.Generic;

namespace Matrix.Common
{
    /// <summary>
    /// A user as a login service checks it.
    /// </summary>
    public interface ILoginServiceUser
    {
        int Id { get; }

        string Name { get; }

        int PasswordAlgorithm { get; }

        string PasswordHash { get; }
    }

    /// <summary>
    /// Reads the users that may log in and stores a user's new password hash.
    /// </summary>
    public interface IUserAccessor
    {
        IEnumerable<ILoginServiceUser> GetUsers(bool shouldRefreshCache = false);

        void WriteUser(int userId, string passwordHash);
    }

    /// <summary>
    /// Records a log-in that was refused.
    /// </summary>
    public interface ILoginFailedLogger
    {
        void LogFailure(string user);
    }
}
