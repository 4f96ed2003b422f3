/*
 * Imports chemicals from the source database whose names are not yet in the destination. Each
 * imported chemical's file is copied into the destination's documents directory, and a new record
 * is created with all of its hazard attributes. The result holds one ChemicalConversion for each
 * chemical actually imported.
 */
using Matrix.Common;
using System.Collections.Generic;
using System.Linq;

namespace Matrix.ConfigurationTool
{
    internal sealed class ChemicalMerger : DatabaseMergeStep
    {
        public ChemicalMerger(
            IMatrixDB sourceDb
            , IMatrixDB destinationDb
            , SystemDirectoryMerger fileSystem
            , IProgressReporter progressReporter
            ) : base(sourceDb, destinationDb, fileSystem, progressReporter)
        {
        }

        public IEnumerable<ChemicalConversion> Run()
        {
            // The set is built once, before any insert, using ordinal (case-sensitive) comparison,
            // so "Acid" and "acid" count as different names.
            var destination = DestinationDb.GetChemicalList()
                .ToList()
                .Select(x => x.Name)
                .ToHashSet(System.StringComparer.Ordinal);

            var conversions = new List<ChemicalConversion>();

            SourceDb.GetChemicalList()
                .ToList()
                .Where(x => !destination.Contains(x.Name))
                .ToList()
                .ForEachWithProgress(old =>
                {
                    // CopyFileUnique returns the name under which the file was stored, and that
                    // name is saved in the new record instead of old.File.
                    var file = FileSystem.CopyFileUnique(old.File, ds => ds.Documents);

                    var @new = new DbChemical();
                    DestinationDb.NewChemical(ref @new
                        , old.Name
                        , old.HealthHazard
                        , old.Flammability
                        , old.Reactivity
                        , file
                        , old.CustomSpecialHazard
                        , old.AvoidWater
                        , old.IsOxidizer
                        , old.IsSimpleAsphyxiant
                        , old.IsCorrosive
                        , old.IsPoisonous
                        , old.IsCryogenic
                        , old.IsRadioactive
                        , old.IsAcid
                        , old.IsAlkaline
                        , old.IsCombustionToxic
                    );

                    conversions.Add(new ChemicalConversion(old, @new));
                }
                , ProgressReporter
            );

            return conversions;
        }
    }

    internal sealed class ChemicalConversion : ImportConversion<DbChemical>
    {
        public ChemicalConversion(DbChemical legacy, DbChemical @new) : base(legacy, @new)
        {
        }
    }
}
