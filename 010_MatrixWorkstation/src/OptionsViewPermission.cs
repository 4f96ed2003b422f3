/*
 * Permission for the options view: it passes `CanConfigureSystem` for both of the base class's
 * security options.
 */
using Matrix.Common.Interop.LdcSharedKernel;
using Matrix.Workstation.Users;

namespace Matrix.Workstation
{
	#region Non-Shared Members

	internal sealed class OptionsViewPermission : LoginViewPermission
	{
		public OptionsViewPermission(
			IUserLoginService userLoginService) : base(
			userLoginService,
			SecurityOptionsEnum.CanConfigureSystem,
			SecurityOptionsEnum.CanConfigureSystem)
		{
		}
	}

	#endregion
}
