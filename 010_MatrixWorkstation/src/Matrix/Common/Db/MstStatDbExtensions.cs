/*
 * Resolves a status's priority for a system mode: a matching status override's priority wins,
 * otherwise the status's own priority is used.
 */
using Matrix.Common.Db;
using System.Linq;

namespace Matrix.Common.Db
{
    internal static class MstStatDbExtensions
    {
        public static int GetStatusPriority(this IMstStatDB source, int statusId, int systemMode)
        {
            var status = source.GetStatus(statusId);
            return source.GetStatusOverrides().FirstOrDefault(so => so.StatusId == statusId && so.SystemModeId == systemMode)?.Priority ?? status.Priority;
        }
    }
}
