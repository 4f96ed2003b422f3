/*
 * Copies each legacy screen's links into the destination under the new key of the screen they
 * belong to. It also copies each linked file into the Images directory. Links whose screen has no
 * conversion are skipped.
 */
using System.Collections.Generic;
using System.Linq;
using Matrix.Common;

namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// Merges screen links from the legacy database to the 5.1 DB
    /// </summary>
    internal sealed class ScreenLinkMerger : DatabaseMergeStep
    {
        

        public ScreenLinkMerger(IMatrixDB sourceDb, IMatrixDB destinationDb, SystemDirectoryMerger resourceManager,
            IProgressReporter progressReporter) : base(sourceDb, destinationDb, resourceManager, progressReporter)
        {
        }

     
        public void Run(IEnumerable<ScreenConversion> screens)
        {
            // Keyed by legacy screen key. ToDictionary throws if two conversions share a legacy
            // key.
            var screenLookup = screens.ToDictionary(s => s.Legacy.ScreenKey);

            var sourceScreenLinks = GetScreenLinks(SourceDb);

            foreach (var old in sourceScreenLinks)
            {
                // A null result means the screen was not converted, so its link is dropped.
                var conversion = screenLookup.GetValueOrDefault(old.ScreenKey);
                if (conversion != null)
                {
                    // The destination may rename the file to keep it unique, so the returned name,
                    // not the old one, is stored on the new link.
                    var fileName = FileSystem.CopyFileUnique(old.FileName, ds => ds.Images);
                    var @new = new DbScreenLink();
                    DestinationDb.NewScreenLink(ref @new, conversion.New.ScreenKey, fileName);
                }
            }
        }

        private static IEnumerable<DbScreenLink> GetScreenLinks(IMatrixDB db)
        {
            // Reads each screen's links into a list while the screen list is open, then returns
            // them flattened.
            return db.GetScreenList()
                .ToList()
                .SelectMany(screen => db.GetScreenLinkList(screen.ScreenKey).ToList())
                .ToList();
        }
    }
}
