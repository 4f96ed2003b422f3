/*
 * Exposes a copied background path together with the new and legacy screen identifiers.
 */
namespace Matrix.IncidentMonitorDataMigration {
    internal interface IBackgroundImageConversion {
        string NewBackgroundFilePath { get; }

        int NewScreenKey { get; }

        int LegacyScreenId { get; }
    }
}
