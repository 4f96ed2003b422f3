/*
 * Permission for the history view that passes HasLocalControl as both of its base options, so
 * access depends on the current user's local-control right.
 */
namespace Matrix.Workstation.History {
    using Common.Interop.LdcSharedKernel;
    using Workstation.Users;


    sealed class HistoryViewPermission : LoginViewPermission {
        public HistoryViewPermission(IUserLoginService userLoginService) : base(userLoginService, SecurityOptionsEnum.HasLocalControl, SecurityOptionsEnum.HasLocalControl) {}
    }
}
