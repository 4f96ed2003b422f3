/*
 * Grants the IxdaRen explorer view through the login-based permission base class, passing the same
 * explorer security option for both of its options.
 */
using Matrix.Common.Interop.LdcSharedKernel;

using Matrix.Workstation.Users;

namespace Matrix.Workstation.IxdaRen
{
    internal sealed class IxdaRenExplorerViewPermission : LoginViewPermission
    {
        public IxdaRenExplorerViewPermission(IUserLoginService userLoginService)
            : base(userLoginService, SecurityOptionsEnum.V5SecIxdaRenExplorer,
                   SecurityOptionsEnum.V5SecIxdaRenExplorer)
        {
        }
    }
}
