/*
 * Numbered categories of legacy object types, with None as zero.
 */
namespace Matrix.Common.Db {
    public enum IncidentMonitorObjectTypeClass {
        None = 0,
        Device = 1,
        Multilevel = 2,
        Other = 3,
        Zone = 4,
        Building = 5
    }
}
