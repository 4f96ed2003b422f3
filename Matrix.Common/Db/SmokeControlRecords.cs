/*
 * Immutable records of the smoke-control schematics, each built by copying the fields of the
 * matching Db* row passed to its constructor. After that they keep no link to the row, so changing
 * the row later does not change them. They hold no logic of their own: every property is read-only
 * and is set once.
 */
namespace Matrix.Common.Db
{
    /// <summary>A building of the smoke-control schematics.</summary>
    public sealed class SmokeControlBuilding
    {
        /// <summary>
        /// Copies the building's ID and Description.
        /// </summary>
        public SmokeControlBuilding(DbBuildingDetails building)
        {
            Id = building.ID;
            Description = building.Description;
        }

        public int Id { get; }

        public string Description { get; }
    }

    /// <summary>A floor of a building; FloorLevel 9999 is the rooftop, 0 and below are basements.</summary>
    public sealed class FloorMapping
    {
        /// <summary>
        /// Keeps BuildingID, which ties the floor to a SmokeControlBuilding by its Id.
        /// </summary>
        public FloorMapping(DbFloorMapping floor)
        {
            Id = floor.ID;
            BuildingId = floor.BuildingID;
            Description = floor.Description;
            FloorLevel = floor.FloorLevel;
        }

        public int Id { get; }

        public int BuildingId { get; }

        public string Description { get; }

        /// <summary>
        /// Kept as stored: the rooftop and basement values named in the summary are not translated
        /// here.
        /// </summary>
        public int FloorLevel { get; }
    }

    /// <summary>A column of a building's schematic; ColumnType is a floor area type.</summary>
    public sealed class SmokeControlBuildingSchematicsLayout
    {
        /// <summary>
        /// BuildingId ties the column to a building. ColumnNumber and ColumnName are copied as they
        /// are, with no check for order or uniqueness.
        /// </summary>
        public SmokeControlBuildingSchematicsLayout(DbBuildingSchematicsLayout column)
        {
            Id = column.ID;
            BuildingId = column.BuildingID;
            ColumnNumber = column.ColumnNumber;
            ColumnName = column.ColumnName;
            ColumnType = column.ColumnType;
        }

        public int Id { get; }

        public int BuildingId { get; }

        public int ColumnNumber { get; }

        public string ColumnName { get; }

        public int ColumnType { get; }
    }

    /// <summary>The texts and colours (Win32) of the widgets of one smoke-control device type.</summary>
    public sealed class SmokeControlWidgetConfiguration
    {
        /// <summary>
        /// Copies all eleven texts and colours. The LED colours are ints, as the row holds them;
        /// nothing here converts them.
        /// </summary>
        public SmokeControlWidgetConfiguration(DbSmokeControlWidgetConfiguration widget)
        {
            DeviceType = widget.DeviceType;
            OnLEDText = widget.OnLEDText;
            OnLEDColor = widget.OnLEDColor;
            OffLEDText = widget.OffLEDText;
            OffLEDColor = widget.OffLEDColor;
            NormalLEDText = widget.NormalLEDText;
            NormalLEDColor = widget.NormalLEDColor;
            FaultLEDText = widget.FaultLEDText;
            FaultLEDColor = widget.FaultLEDColor;
            AutoButtonText = widget.AutoButtonText;
            OnButtonText = widget.OnButtonText;
            OffButtonText = widget.OffButtonText;
        }

        /// <summary>
        /// The device type that these texts and colours apply to.
        /// </summary>
        public int DeviceType { get; }

        public string OnLEDText { get; }

        public int OnLEDColor { get; }

        public string OffLEDText { get; }

        public int OffLEDColor { get; }

        public string NormalLEDText { get; }

        public int NormalLEDColor { get; }

        public string FaultLEDText { get; }

        public int FaultLEDColor { get; }

        public string AutoButtonText { get; }

        public string OnButtonText { get; }

        public string OffButtonText { get; }
    }
}
