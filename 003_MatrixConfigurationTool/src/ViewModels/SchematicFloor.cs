using System.Collections.ObjectModel;
using Prism.Mvvm;

namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    /// A floor of a building schematic (a FloorMapping row) with one area per layout column.
    /// FloorNmuber is the floor level: 9999 is the roof, 0 and below are basements.
    /// </summary>
    internal sealed class SchematicFloor : BindableBase
    {
        public int FloorId { get; set; }

        public int FloorNmuber { get; set; }

        public string Description { get; set; }

        /// <summary>The lowest floor.</summary>
        public bool IsFirst { get; set; }

        /// <summary>The highest floor below the roof.</summary>
        public bool IsLast { get; set; }

        public ObservableCollection<FloorArea> FloorAreas { get; set; }

        /// <summary>Shows every widget of every area, after widgets were added.</summary>
        public void UpdateVisibleWidgets()
        {
            foreach (var area in FloorAreas)
            {
                area.VisibleWidgets = area.Widgets;
            }
        }
    }

    /// <summary>
    /// A floor's part under one layout column (a BuildingSchematicsLayout row), with the smoke-control
    /// devices placed in it. Widgets is null while the area has none.
    /// </summary>
    internal sealed class FloorArea : BindableBase
    {
        private ObservableCollection<SmokeDevice> _visibleWidgets;

        public int FloorAreaId { get; set; }

        /// <summary>The column type (FloorAreas.Id): 1 stairs, 5 floor labels, 6 shaft.</summary>
        public int FloorAreaType { get; set; }

        /// <summary>The column number, from the left.</summary>
        public int FloorAreaOrder { get; set; }

        /// <summary>The staircase image of a stair column, else empty.</summary>
        public string StairImage { get; set; }

        public SchematicFloor ParentFloor { get; set; }

        public ObservableCollection<SmokeDevice> Widgets { get; set; }

        /// <summary>The widgets shown; all of Widgets until set otherwise.</summary>
        public ObservableCollection<SmokeDevice> VisibleWidgets
        {
            get { return _visibleWidgets ?? Widgets; }
            set { SetProperty(ref _visibleWidgets, value); }
        }
    }
}
