using System;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation
{
    internal interface ISmokeControlDeviceActivationTimer
    {
        /// <summary>
        /// Raises a trouble event for the device, tied to the given expiry time.
        /// </summary>
        void CreateSmokeControlDeviceTroubleEvent(DateTime expiryTime, IDevice device);

        /// <summary>
        ///     Update smoke control device timing
        /// </summary>
        /// <param name="e">Event which is added (when received) or removed (when cleared)</param>
        void UpdateEvent(IEvent e);
    }
}
