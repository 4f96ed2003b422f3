/*
 * User store for the login service: it reads users from the data cache, optionally reloading them
 * from the live database first, and writes new password hashes back.
 */
using System.Collections.Generic;

namespace Matrix.Workstation.Users
{
    using Common;

    internal sealed class UserAccessor : IUserAccessor
    {
        public UserAccessor(IMatrixDataCache matrixDataCache, MatrixDbWriter matrixDbAccessService)
        {
            MatrixDataCache = matrixDataCache;
            MatrixDbAccessService = matrixDbAccessService;
        }

        private IMatrixDataCache MatrixDataCache { get; }

        private MatrixDbWriter MatrixDbAccessService { get; }

        public IEnumerable<ILoginServiceUser> GetUsers(bool shouldRefreshCache = false)
        {
            if (shouldRefreshCache)
                RefreshUsersCache();

            return MatrixDataCache.Users;
        }

        public void WriteUser(int userId, string passwordHash)
        {
            // An unknown id is ignored and nothing is written.
            var user = MatrixDataCache.GetUser(userId);
            if (user != null)
            {
                user.PasswordHash = passwordHash;
                // The hash is stored together with algorithm 2 before the whole user is written.
                user.PasswordAlgorithm = 2;
                MatrixDbAccessService.Write(user);
            }
        }

        public void RefreshUsersCache()
        {
            // Opens a new MatrixDb on the live system file for each refresh and disposes it
            // afterwards. The cache must be the concrete MatrixDataCache for LoadUserCache to be
            // reached.
            using (var matrixDb = new MatrixDb(new MatrixFileSystem().LiveSystem.MatrixDbFile))
                (MatrixDataCache as MatrixDataCache).LoadUserCache(matrixDb);
        }
    }
}
