using Matrix.Common;
using System.Linq;

namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// A <see cref="DatabaseMergeStep"/> for the default icons that migrates only missing
    /// default icons into the destination database.
    /// </summary>
    internal sealed class DefaultDeviceIconMerger : DatabaseMergeStep
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultDeviceIconMerger"/> class.
        /// </summary>
        /// <param name="sourceDb">The source db.</param>
        /// <param name="destinationDb">The destination db.</param>
        /// <param name="fileSystem">The file system</param>
        /// <param name="progressReporter">A progress reporter</param>
        public DefaultDeviceIconMerger(IMatrixDB sourceDb, IMatrixDB destinationDb, SystemDirectoryMerger fileSystem, IProgressReporter progressReporter)
            : base(sourceDb, destinationDb, fileSystem, progressReporter)
        {
        }

        /// <summary>
        /// Runs the DefaultDeviceIconMerger.
        /// </summary>
        public void Run()
        {
            // Keys already in the destination; a source icon whose device type key is listed here
            // is skipped, so existing destination icons are never overwritten.
            var destination = DestinationDb.GetDefaultDeviceIconList().ToList().ToHashSet(x => x.DeviceTypeKey);

            SourceDb
                .GetDefaultDeviceIconList()
                .ToList()
                .Where(x => !destination.Contains(x.DeviceTypeKey))
                .ToList()
                .ForEachWithProgress(
                    old =>
                    {
                        // The icon file is copied first so the new row can refer to the
                        // destination name, which may differ from the source name when a different
                        // file already holds it.
                        var file = FileSystem.CopyFileUnique(old.IconPath, ds => ds.DeviceIcons);
                        DbDefaultDeviceIcon newRow = default(DbDefaultDeviceIcon);
                        // The row is filled in through the ref parameter; its value is not read
                        // afterwards.
                        DestinationDb.NewDefaultDeviceIcon(
                            ref newRow,
                            old.DeviceTypeKey,
                            file);
                    },
                    ProgressReporter);
        }
    }
}
