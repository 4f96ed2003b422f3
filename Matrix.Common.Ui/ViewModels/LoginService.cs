using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Matrix.Common.Ui.ViewModels
{
    /// <summary>
    /// Checks a user's name and password.
    /// </summary>
    public interface ILoginService
    {
        /// <summary>The id of the user, or null when the name or the password is wrong.</summary>
        int? Login(string userName, string password);

        /// <summary>Marks that nobody is logged in on this PC.</summary>
        void LogOut();
    }

    /// <summary>
    /// Checks a log-in against the users of a system's database (Users): the name ignoring case,
    /// the password by its hash. The user in effect when nobody is logged in cannot log in.
    /// </summary>
    public sealed class LoginService : ILoginService
    {
        /// <summary>The hash that GetPasswordHash gives.</summary>
        public const int PasswordAlgorithm = 2;

        public LoginService(IMatrixDB matrixDb)
        {
            MatrixDb = matrixDb;
        }

        /// <summary>
        /// The Workstation's: checks against the accessor's users, records refusals, and keeps the
        /// logged-in user in the system data file.
        /// </summary>
        public LoginService(IUserAccessor userAccessor, SystemDataFile systemDataFile, ILoginFailedLogger failedLogger)
        {
            UserAccessor = userAccessor;
            SystemDataFile = systemDataFile;
            FailedLogger = failedLogger;
        }

        private IMatrixDB MatrixDb { get; }

        private IUserAccessor UserAccessor { get; }

        private SystemDataFile SystemDataFile { get; }

        private ILoginFailedLogger FailedLogger { get; }

        public int? Login(string userName, string password)
        {
            var hash = GetPasswordHash(password);
            if (UserAccessor != null)
            {
                var id = UserAccessor.GetUsers(true)
                    .Where(user => user.Id != DbUser.DefaultUserID && string.Equals(user.Name, userName, StringComparison.OrdinalIgnoreCase)
                        && user.PasswordAlgorithm == PasswordAlgorithm && user.PasswordHash == hash)
                    .Select(user => (int?)user.Id)
                    .FirstOrDefault();
                if (id == null)
                    FailedLogger?.LogFailure(userName);
                else
                    SystemDataFile?.WriteLoggedInUser(id.Value);
                return id;
            }
            return MatrixDb.GetUserList()
                .Where(user => user.UserKey != DbUser.DefaultUserID && string.Equals(user.FirstName, userName, StringComparison.OrdinalIgnoreCase)
                    && user.PasswordAlgorithm == PasswordAlgorithm && user.PasswordHash == hash)
                .Select(user => (int?)user.UserKey)
                .FirstOrDefault();
        }

        public void LogOut()
        {
            SystemDataFile?.WriteLoggedInUser(0);
        }

        /// <summary>The stored form of a password: its SHA-256 (of UTF-8) in Base64.</summary>
        public static string GetPasswordHash(string password)
        {
            using (var sha = SHA256.Create())
            {
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(password ?? string.Empty)));
            }
        }
    }
}
