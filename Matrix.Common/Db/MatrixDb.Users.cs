using System.Collections.Generic;
using System.Linq;

namespace Matrix.Common
{
    public partial interface IMatrixDB
    {
        /// <summary>The security options (SecurityOptionsEnum) granted to the user.</summary>
        IEnumerable<int> GetUserSecurityOptions(int userKey);

        void NewUserSecurityOption(int userKey, int securityOption);
    }

    public sealed partial class MatrixDb
    {
        public IEnumerable<int> GetUserSecurityOptions(int userKey)
        {
            using (var rs = Database.Query("SELECT [SecurityOption] FROM [UserSecurity] WHERE [UserKey] = @p0", userKey))
            {
                return rs.Select(r => (int)r["SecurityOption"]).ToList();
            }
        }

        public void NewUserSecurityOption(int userKey, int securityOption)
        {
            Database.ExecuteNonQuery("INSERT INTO [UserSecurity] ([UserKey], [SecurityOption]) VALUES (@p0, @p1)", userKey, securityOption);
        }
    }
}
