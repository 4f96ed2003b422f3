/*
 * Permission for the test monitoring window that adds no logic of its own; it passes
 * SEC_ACCESS_TESTMON as both security options to the shared base, together with the login service,
 * the key-change event and the hardware key.
 */
namespace Matrix.Workstation
{
    using System;

    using Matrix.Common;
    using Matrix.Common.Interop.LdcSharedKernel;
    using Matrix.Common.Ui;
    using Matrix.Workstation.Users;

    internal sealed class TestMonitoringWindowViewPermission : TestMonitoringViewPermissions
    {
        public TestMonitoringWindowViewPermission(IUserLoginService userLoginService, IObservable<KeyPermissionsChangedEvent> keyPermissionsChangedEvent, IHardwareKey key)
            : base(userLoginService, SecurityOptionsEnum.SEC_ACCESS_TESTMON, SecurityOptionsEnum.SEC_ACCESS_TESTMON, keyPermissionsChangedEvent, key)
        {
        }
    }
}
