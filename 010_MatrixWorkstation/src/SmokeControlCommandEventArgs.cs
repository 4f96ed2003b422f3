/*
 * Carries a smoke-control device together with the mode commanded for it. The device is fixed at
 * construction, while SmokeControlCommand is a public field that can be reassigned afterwards.
 */
using Matrix.Common.Db;
using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation
{
    public class SmokeControlCommandEventArgs
    {
        public SmokeControlDeviceMode SmokeControlCommand;

        public SmokeControlCommandEventArgs(IDevice smokeControlDevice, SmokeControlDeviceMode smokeControlCommand)
        {
            SmokeControlDevice = smokeControlDevice;
            SmokeControlCommand = smokeControlCommand;
        }

        public IDevice SmokeControlDevice { get; }
    }
}
