/*
 * Copies every hazardous chemical from the legacy database into the Matrix database. It returns
 * one ChemicalConversion per chemical, pairing the legacy record with the new row. For each
 * chemical, the health, flammability and reactivity ratings are parsed and the Special field is
 * decoded by the nested reader into flags and a custom hazard text. AddChemical is then called
 * with either the short or the full set of arguments. A datasheet file found beside the legacy
 * database is added to the working system's documents.
 */
using System;
using Matrix.Common;
using Matrix.Common.Db;
using System.Collections.Generic;
using System.Linq;
using static Matrix.Common.Db.IncidentMonitorDb.KeyValueFieldData;

namespace Matrix.IncidentMonitorDataMigration
{
    internal sealed class ChemicalMigrator
    {
        public ChemicalMigrator(
            IncidentMonitorDb incidentMonitorDb,
            MatrixDbAccessor matrixDb,
            MatrixSystemDirectory matrixSystemDirectory,
            IncidentMonitorDataDirectory incidentMonitorDataDirectory)
        {
            IncidentMonitorDb = incidentMonitorDb;
            MatrixDb = matrixDb;
            MatrixSystemDirectory = matrixSystemDirectory;
            IncidentMonitorDataDirectory = incidentMonitorDataDirectory;
        }

        private IncidentMonitorDb IncidentMonitorDb { get; }
        private MatrixDbAccessor MatrixDb { get; }
        private MatrixSystemDirectory MatrixSystemDirectory { get; }
        private IncidentMonitorDataDirectory IncidentMonitorDataDirectory { get; }

        public IEnumerable<ChemicalConversion> Import()
        {
            List<ChemicalConversion> conversions = new List<ChemicalConversion>();
            foreach (IncidentMonitorHazardousChemical chemical in IncidentMonitorDb.GetHazardousChemicals())
            {
                // Ratings that are missing or not integers become 0, because TryParse sets the out
                // value to 0 on failure; the return values are not checked.
                int.TryParse(chemical.Health, out int health);
                int.TryParse(chemical.Flammability, out int flammabilty);
                int.TryParse(chemical.Reactivity, out int reactivity);

                DbChemical dbChemical;

                ChemicalSpecialValueReader chemicalSpecialValueReader = new ChemicalSpecialValueReader(chemical.Special);

                // The short overload is used only when the Special values include NONE; it passes
                // an empty custom hazard and no special flags.
                if (!chemicalSpecialValueReader.HasSpecialProperties)
                {
                    dbChemical = MatrixDb.AddChemical(chemical.Label, health, flammabilty, reactivity, chemical.DatasheetFilePath, string.Empty, chemical.IsCorrosiveToxic);
                }
                else
                {
                    
                    dbChemical = MatrixDb.AddChemical(
                                                chemical.Label,
                                                health,
                                                flammabilty,
                                                reactivity,
                                                chemical.DatasheetFilePath,
                                                chemicalSpecialValueReader.CustomHazard.DefaultIfEmpty(string.Empty),
                                                chemicalSpecialValueReader.AvoidWater,
                                                chemicalSpecialValueReader.IsOxidizer,
                                                chemicalSpecialValueReader.IsSimpleAsphyxiant,
                                                chemicalSpecialValueReader.IsCorrosive,
                                                chemicalSpecialValueReader.IsPoisonous,
                                                chemicalSpecialValueReader.IsCryogenic,
                                                chemicalSpecialValueReader.IsRadioactive,
                                                chemicalSpecialValueReader.IsAcid,
                                                chemicalSpecialValueReader.IsAlkaline,
                                                chemical.IsCorrosiveToxic);
                }

                // Chemicals with no datasheet path still get a conversion; only the file copy is
                // skipped.
                if (!string.IsNullOrEmpty(chemical.DatasheetFilePath))
                {
                    // The datasheet is looked up relative to the directory of the database file; a missing
                    // file is skipped without an error.
                    string chemDatasheetLegacyPath = FileSystem.CombinePaths(System.IO.Path.GetDirectoryName(IncidentMonitorDataDirectory.DatabaseFilePath), chemical.DatasheetFilePath);

                    if (MatrixSystemDirectory.FileExists(chemDatasheetLegacyPath))
                    {
                        MatrixSystemDirectory.WorkingSystem.Documents.AddFile(chemDatasheetLegacyPath, true);
                    }
                }

                // Conversions keep the order in which the legacy database returns the chemicals.
                conversions.Add(new ChemicalConversion(chemical, dbChemical));
            }

            return conversions;
        }

        /// <summary>
        /// Holds the values listed under HazardousChemical.Special in the key-value text. Each flag
        /// is true when one whole value equals its code, so the values OXY and CORR make IsOxidizer
        /// and IsCorrosive true and every other flag false.
        /// </summary>
        private sealed class ChemicalSpecialValueReader
        {
            public ChemicalSpecialValueReader(string fieldValue)
            {
                var data = Matrix.Common.Db.IncidentMonitorDb.KeyValueFieldData.Parse(fieldValue);

                SpecialProperties = data.GetValues("HazardousChemical.Special").ToList();
            }

            private List<string> SpecialProperties { get; }

            /// <summary>
            /// Takes the first value that begins with USER and drops its first five characters, the
            /// four letters plus one following character. The result is null when no value begins
            /// with USER.
            /// </summary>
            public string CustomHazard => SpecialProperties.FirstOrDefault(s => s.StartsWith("USER", System.StringComparison.Ordinal))?.Substring(5);

            /// <summary>
            /// True unless a value is exactly NONE, so an empty Special list also counts as having
            /// special properties. In that case the full AddChemical overload runs with every flag
            /// false.
            /// </summary>
            public bool HasSpecialProperties => !HasSpecialProperty("NONE");
            public bool AvoidWater => HasSpecialProperty("NONW");
            public bool IsOxidizer => HasSpecialProperty("OXY");
            public bool IsSimpleAsphyxiant => HasSpecialProperty("SA");
            public bool IsCorrosive => HasSpecialProperty("CORR");
            public bool IsPoisonous => HasSpecialProperty("POI");
            public bool IsCryogenic => HasSpecialProperty("CRYO");
            public bool IsRadioactive => HasSpecialProperty("Radioactive");
            public bool IsAcid => HasSpecialProperty("ACID");
            public bool IsAlkaline => HasSpecialProperty("ALK");

            private bool HasSpecialProperty(string identifier)
            {
                // Equals with no comparison argument is ordinal and case-sensitive, so "oxy" does
                // not match "OXY".
                return SpecialProperties.Any(prop => prop.Equals(identifier));
            }
        }
    }

    /// <summary>
    /// Pairs a legacy chemical with the DbChemical created for it; it adds nothing to the base
    /// ImportConversion.
    /// </summary>
    internal sealed class ChemicalConversion : ImportConversion<IncidentMonitorHazardousChemical, DbChemical>
    {
        public ChemicalConversion(IncidentMonitorHazardousChemical legacy, DbChemical @new)
            : base(legacy, @new)
        {
        }
    }
}
