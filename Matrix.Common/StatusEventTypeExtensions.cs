using System.Linq;
using Matrix.Common.Db;
using Matrix.Common.Interop.LdcSharedKernel;

namespace Matrix.Common
{
    /// <summary>
    /// How the kernel reads an event's status number. The product's table is not known: these follow
    /// the suite's own numbers (Db.Status), the cloud gateway's silence codes, and two numbers of their own
    /// for a background status and a walk-test activation.
    /// </summary>
    public static class StatusEventTypeExtensions
    {
        public const int BackgroundStatus = 122;

        public const int WalkTestStatus = 123;

        private static readonly int[] SilenceStatuses = { 140, 141, 143, 170, 181 };

        /// <summary>The kind of event the status makes; 0 for an ordinary event.</summary>
        public static EvntPlEnumEventType GetEventType(this int status)
        {
            switch (status)
            {
                case Status.Advise: return EvntPlEnumEventType.ADVISE;
                case Status.Armed: return EvntPlEnumEventType.ARM;
                case Status.Disarmed: return EvntPlEnumEventType.DISARM;
                case BackgroundStatus: return EvntPlEnumEventType.EM_BACKGROUND;
                default: return SilenceStatuses.Contains(status) ? EvntPlEnumEventType.SILENCE : 0;
            }
        }

        public static bool IsTestStatus(this int status) => status == WalkTestStatus;
    }
}
