/*
 * Pairs a legacy monitoring profile with the destination profile created from it, passing both to
 * the shared import conversion base.
 */
using Matrix.Common;

namespace Matrix.ConfigurationTool
{
    internal sealed class MonitoringProfileConversion : ImportConversion<DbMonitoringProfile>
    {
        public MonitoringProfileConversion(DbMonitoringProfile legacy, DbMonitoringProfile @new) : base(legacy, @new)
        {
        }
    }
}
