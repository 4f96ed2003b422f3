using System.Collections.Generic;
using System.Linq;
using Matrix.Common;

namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// Copies the users whose name the destination does not have yet, with their permissions and
    /// their profiles mapped to the converted ones. The default user, which every system has, is
    /// not copied.
    /// </summary>
    internal sealed class UsersMerger : DatabaseMergeStep
    {
        public UsersMerger(IMatrixDB sourceDb, IMatrixDB destinationDb, SystemDirectoryMerger fileSystem, IProgressReporter progressReporter,
            IEnumerable<MonitoringProfileConversion> monitoringProfileConversions, IEnumerable<ControlProfileConversion> controlProfileConversions)
            : base(sourceDb, destinationDb, fileSystem, progressReporter)
        {
            MonitoringProfileConversions = monitoringProfileConversions.ToDictionary(c => c.Legacy.MonitoringProfileKey);
            ControlProfileConversions = controlProfileConversions.ToDictionary(c => c.Legacy.ControlProfileKey);
        }

        private Dictionary<int, MonitoringProfileConversion> MonitoringProfileConversions { get; }

        private Dictionary<int, ControlProfileConversion> ControlProfileConversions { get; }

        public void Run()
        {
            var destination = DestinationDb.GetUserList().ToList().Select(x => x.FirstName).ToHashSet(System.StringComparer.Ordinal);

            SourceDb.GetUserList()
                .ToList()
                .Where(x => x.UserKey != DbUser.DefaultUserID && !destination.Contains(x.FirstName))
                .ToList()
                .ForEachWithProgress(old =>
                {
                    // A profile with no conversion becomes 0 in the new user.
                    var monitoringProfileKey = MonitoringProfileConversions.GetValueOrDefault(old.MonitoringProfileKey)?.New.MonitoringProfileKey ?? 0;
                    var controlProfileKey = ControlProfileConversions.GetValueOrDefault(old.ControlProfileKey)?.New.ControlProfileKey ?? 0;

                    var @new = new DbUser();
                    DestinationDb.NewUser(ref @new, old.FirstName, old.PasswordAlgorithm, old.PasswordHash, monitoringProfileKey, controlProfileKey);
                    @new.SecurityOptions = old.SecurityOptions;
                    DestinationDb.WriteUser(ref @new);
                }, ProgressReporter);
        }
    }
}
