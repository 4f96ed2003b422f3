/*
 * Copies each legacy screen property into the destination under its screen's new key. It returns a
 * conversion for every property it creates, and these later feed the icon merge step. Properties
 * whose screen was not converted are skipped and get no conversion.
 */
using System.Collections.Generic;
using System.Linq;
using Matrix.Common;

namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// Merges screen properties from the legacy database to the 5.1 DB
    /// </summary>
    internal sealed class ScreenPropertyMerger : DatabaseMergeStep
    {

        public ScreenPropertyMerger(IMatrixDB sourceDb, IMatrixDB destinationDb, SystemDirectoryMerger resourceManager,
            IProgressReporter progressReporter) : base(sourceDb, destinationDb, resourceManager, progressReporter)
        {
        }

        public IEnumerable<ScreenPropertyConversion> Run(IEnumerable<ScreenConversion> screens)
        {
            // Maps each legacy screen key to its conversion. This throws if two conversions share
            // a legacy key.
            var screenLookup = screens.ToDictionary(s => s.Legacy.ScreenKey);

            var source = GetScreenProperties(SourceDb);

            var conversions = new List<ScreenPropertyConversion>();

            foreach (var old in source)
            {
                // A null result means the owning screen was not merged, so the property is left
                // out.
                var conversion = screenLookup.GetValueOrDefault(old.ScreenKey);
                if (conversion != null)
                {
                    var @new = new DbScreenProperty();
                    // The name and value are copied as they are, and only the owning screen key is
                    // replaced with the new one.
                    DestinationDb.NewScreenProperty(ref @new, old.PropertyName, old.PropertyValue, conversion.New.ScreenKey);
                    conversions.Add(new ScreenPropertyConversion(old, @new));
                }
            }
            // Holds only the properties actually created, in source order.
            return conversions;
        }

        private static IEnumerable<DbScreenProperty> GetScreenProperties(IMatrixDB db)
        {
            // Collects the properties of every screen in the list into one materialized list.
            return db.GetScreenList()
                .ToList()
                .SelectMany(screen => db.GetScreenPropertyList(screen.ScreenKey).ToList())
                .ToList();
        }
    }
}
