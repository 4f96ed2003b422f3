namespace Matrix.Workstation
{
    using Common.Interop.LdcSharedKernel;
    using Users;

    /// <summary>
    /// Provides support for checking if a user can view linked media.
    /// </summary>
    internal sealed class LinkedMediaViewPermission : LoginViewPermission
    {
        /// <summary>
        /// Creates a new instance of the <see cref="LinkedMediaViewPermission"/> class.
        /// </summary>
        /// <param name="userLoginService">The user login service.</param>
        public LinkedMediaViewPermission(IUserLoginService userLoginService) : base(userLoginService, SecurityOptionsEnum.Nfn, SecurityOptionsEnum.Nfn) { }
    }
}
