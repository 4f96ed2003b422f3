using System.Linq;
using System.Threading.Tasks;
using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation
{
    internal static class SmokeControlEventExtensions
    {
        /// <summary>
        /// An off-normal activation of a point: a smoke-control switch point on, an indicator lit, a
        /// key switch turned.
        /// </summary>
        public static bool IsSmokeControlEvent(this IEvent e) => e.IsOffnormal && e.IsActive;
    }

    internal static class NamedCommandExtensions
    {
        public static Task ExecuteAsync(this INamedCommand command) => command.ExecuteAsync(null);
    }

    /// <summary>
    /// The state of a smoke-control device as its status points report it: a fan or damper is open
    /// (on) while its open point is active and its close point is not; an operation is on while any
    /// of its switch points is active.
    /// </summary>
    internal static class MatrixDataCacheExtensions
    {
        public static bool IsSmokeControlDeviceOpen(this IDevice smokeControlDevice, IDevice openStatusDevice, IDevice closeStatusDevice)
        {
            return IsOn(openStatusDevice, null) && !IsOn(closeStatusDevice, null);
        }

        public static bool IsSmokeControlOperationOn(this IDevice smokeControlDevice, IDevice switch2StatusDevice, IDevice switch3StatusDevice, IDevice switch4StatusDevice)
        {
            return IsOn(switch2StatusDevice, null) || IsOn(switch3StatusDevice, null) || IsOn(switch4StatusDevice, null);
        }

        public static bool IsSmokeControlEvent(this IMatrixDataCache source, IEvent e) => e.IsSmokeControlEvent();

        public static bool IsSmokeControlDeviceOpen(this IMatrixDataCache source, IDevice smokeControlDevice, IDevice openStatusDevice, IDevice closeStatusDevice)
        {
            return smokeControlDevice.IsSmokeControlDeviceOpen(openStatusDevice, closeStatusDevice);
        }

        /// <summary>
        /// The event, which may not have reached its device yet, stands for its point's state.
        /// </summary>
        public static bool IsSmokeControlDeviceOpen(this IMatrixDataCache source, IDevice smokeControlDevice, IEvent e, IDevice openStatusDevice, IDevice closeStatusDevice)
        {
            return IsOn(openStatusDevice, e) && !IsOn(closeStatusDevice, e);
        }

        private static bool IsOn(IDevice point, IEvent e)
        {
            return point != null && (point.Key == e?.Device.Key ? e.IsSmokeControlEvent() && !e.IsDeleted : point.Events.Any(ev => ev.IsSmokeControlEvent()));
        }
    }
}
