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

        private IMatrixDB MatrixDb { get; }

        public int? Login(string userName, string password)
        {
            var hash = GetPasswordHash(password);
            return MatrixDb.GetUserList()
                .Where(user => user.UserKey != DbUser.DefaultUserID && string.Equals(user.FirstName, userName, StringComparison.OrdinalIgnoreCase)
                    && user.PasswordAlgorithm == PasswordAlgorithm && user.PasswordHash == hash)
                .Select(user => (int?)user.UserKey)
                .FirstOrDefault();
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
