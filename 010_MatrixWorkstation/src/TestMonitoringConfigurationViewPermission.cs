/*
 * Permission for the test monitoring configuration view. It passes
 * PermRWTestMonitoringConfiguration in both option slots, and also hands its base the
 * key-permission change notifications and the hardware key.
 */
using Matrix.Common;
using Matrix.Common.Interop.LdcSharedKernel;
using Matrix.Workstation.Users;
using System;

namespace Matrix.Workstation
{
    sealed class TestMonitoringConfigurationViewPermission
        : TestMonitoringViewPermissions
    {
        public TestMonitoringConfigurationViewPermission(IUserLoginService userLoginService, IObservable<KeyPermissionsChangedEvent> keyPermissionsChangedEvent, IHardwareKey key)
            : base(userLoginService, SecurityOptionsEnum.PermRWTestMonitoringConfiguration, SecurityOptionsEnum.PermRWTestMonitoringConfiguration, keyPermissionsChangedEvent, key)
        {
        }
    }
}
