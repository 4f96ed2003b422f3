using System.Linq;

namespace Matrix.Common
{
    /// <summary>
    /// The complexity rule for user passwords.
    /// </summary>
    public static class PasswordComplexity
    {
        /// <summary>
        /// Whether the password holds at least three of the four kinds of character: upper case,
        /// lower case, digit and other. Null is not complex.
        /// </summary>
        public static bool IsComplex(string password)
        {
            if (password == null)
                return false;

            var kinds = new[] { password.Any(char.IsUpper), password.Any(char.IsLower), password.Any(char.IsDigit), password.Any(c => !char.IsLetterOrDigit(c)) };
            return kinds.Count(k => k) >= 3;
        }
    }
}
