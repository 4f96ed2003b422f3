/*
 * Holds a legacy record and the new record created from it; both are set once, at construction.
 */
namespace Matrix.IncidentMonitorDataMigration {
    internal class ImportConversion<TLegacy, TNew> {
        public ImportConversion(TLegacy legacy, TNew @new) {
            Legacy = legacy;
            New = @new;
        }

        public TLegacy Legacy { get; }

        public TNew New { get; }
    }
}
