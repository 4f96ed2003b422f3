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
