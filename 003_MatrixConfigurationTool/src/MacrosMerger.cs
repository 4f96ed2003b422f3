/*
 * Copies every macro from the source database into the destination under a new key. It returns
 * legacy-to-new pairs, which IconMerger later keys by the legacy MacroKey. Progress is reported
 * for each macro.
 */
using System.Collections.Generic;
using System.Linq;
using Matrix.Common;
using static System.Linq.Enumerable;

namespace Matrix.ConfigurationTool
{
    internal sealed class MacrosMerger : DatabaseMergeStep
    {
        public MacrosMerger(IMatrixDB sourceDb, IMatrixDB destinationDb, SystemDirectoryMerger fileSystem, IProgressReporter progressReporter, DeviceConversionLookup deviceConversions) : base(sourceDb, destinationDb, fileSystem, progressReporter)
        {
            DeviceConversions = deviceConversions;
        }

        private DeviceConversionLookup DeviceConversions { get; }

        /// <summary>
        /// Adds every source macro under a new key, with its settings and its options; an option's
        /// device is mapped through the device conversions, and an option whose device was not
        /// converted is left out.
        /// </summary>
        public IEnumerable<MacroConversion> Run()
        {
            var conversions = new List<MacroConversion>();

            SourceDb.GetMacroList().ToList().ForEachWithProgress(old =>
            {
                var @new = new DbMacro();
                // NewMacro creates the row and assigns its key. The remaining settings are copied
                // onto it and saved with WriteMacro, and @new.MacroKey then serves as the parent
                // of each option.
                DestinationDb.NewMacro(ref @new, old.Description);
                @new.RequireConfirmation = old.RequireConfirmation;
                @new.MultiFunctionAction = old.MultiFunctionAction;
                @new.MacroGroup = old.MacroGroup;
                DestinationDb.WriteMacro(ref @new);

                foreach (var option in SourceDb.GetMacroOptionList(old.MacroKey).ToList())
                {
                    var device = DeviceConversions.GetValueOrDefault(option.NetworkNum, option.NodeAddress, option.PointAddress);
                    // A macro keeps its place and its conversion even when every one of its
                    // options is dropped.
                    if (device != null)
                    {
                        var newOption = new DbMacroOption();
                        DestinationDb.NewMacroOption(ref newOption, @new.MacroKey, device.New.NetworkNum, device.New.NodeAddress, device.New.Address, option.MacroAction);
                    }
                }

                conversions.Add(new MacroConversion(old, @new));
            }, ProgressReporter);

            return conversions;
        }
    }

    /// <summary>
    /// Pairs a legacy macro with the macro created for it in the destination.
    /// </summary>
    internal sealed class MacroConversion : ImportConversion<DbMacro>
    {
        public MacroConversion(DbMacro legacy, DbMacro @new) : base(legacy, @new)
        {
            
        }
    }
}
