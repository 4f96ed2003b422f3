/*
 * Login-based view permission that requires AccessOutputControls, which it passes to the base for
 * both of its option arguments.
 */
using Matrix.Common.Interop;
using Matrix.Workstation.Users;

namespace Matrix.Workstation.Signs
{
	internal sealed class SignsViewPermission : LoginViewPermission
	{
		public SignsViewPermission(IUserLoginService userLoginService)
			: base(userLoginService, LdcSharedKernel.SecurityOptionsEnum.AccessOutputControls, LdcSharedKernel.SecurityOptionsEnum.AccessOutputControls)
		{
		}
	}
}
