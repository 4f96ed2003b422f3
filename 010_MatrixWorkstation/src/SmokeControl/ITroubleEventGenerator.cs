/*
 * Creates a trouble event for a device with a state and a description. IsOffNormal defaults to
 * true.
 */
using Matrix.Common.Interop.LdcSharedKernel;

namespace Matrix.Workstation.SmokeControl
{
    internal interface ITroubleEventGenerator
    {
        void CreateTroubleEvent(IDevice device, EvntPlEnumState state, string eventDescription,
            bool IsOffNormal = true);
    }
}
