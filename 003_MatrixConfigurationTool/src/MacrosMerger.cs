using System.Collections.Generic;
using System.Linq;
using Matrix.Common;
using static System.Linq.Enumerable;

namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// Holds the device conversions used when merging macros.
    /// </summary>
    internal sealed class MacrosMerger : DatabaseMergeStep
    {
        public MacrosMerger(IMatrixDB sourceDb, IMatrixDB destinationDb, SystemDirectoryMerger fileSystem, IProgressReporter progressReporter, DeviceConversionLookup deviceConversions) : base(sourceDb, destinationDb, fileSystem, progressReporter)
        {
            DeviceConversions = deviceConversions;
        }

        private DeviceConversionLookup DeviceConversions { get; }

        /// <summary>
        /// Adds every source macro under a new key. A stored macro is its key and description
        /// only, so no device of it is left to map.
        /// </summary>
        public IEnumerable<MacroConversion> Run()
        {
            var conversions = new List<MacroConversion>();

            SourceDb.GetMacroList().ToList().ForEachWithProgress(old =>
            {
                var @new = new DbMacro();
                DestinationDb.NewMacro(ref @new, old.Description);

                conversions.Add(new MacroConversion(old, @new));
            }, ProgressReporter);

            return conversions;
        }
    }

    /// <summary>
    /// Pairs a legacy macro with its destination copy; IconMerger finds it by the legacy MacroKey.
    /// </summary>
    internal sealed class MacroConversion : ImportConversion<DbMacro>
    {
        public MacroConversion(DbMacro legacy, DbMacro @new) : base(legacy, @new)
        {
            
        }
    }
}
