/*
 * Immutable message carrying a device, the shared-kernel event behind its update, and whether the
 * device is newly added; all three are set once in the constructor.
 */
using Matrix.Common;
using Matrix.Common.Interop.LdcSharedKernel;

namespace Matrix.Workstation
{
    internal sealed class DeviceUpdateEvent
    {
        public DeviceUpdateEvent(IDevice device, EvntPlStructEvent sourceEvent, bool isNew = false)
        {
            Device = device;
            SourceEvent = sourceEvent;
            IsNew = isNew;
        }

        public IDevice Device { get; }
        public EvntPlStructEvent SourceEvent { get; }
        public bool IsNew { get; }
    }
}
