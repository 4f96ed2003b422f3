/*
 * Holds a building's floor, basement and rooftop counts as bindable values and rebuilds its floor
 * list to match them. CreateListFrom turns database building records into schematics ordered by
 * description. The text properties let a view edit the counts, keeping the current number when the
 * text is not an integer. LoadFloors reads the stored floor mappings only while Floors is empty.
 * It then adds or removes rooftop, basement and level entries until they match the counts, passes
 * removed saved floors to the caller's deletedFloors list, and returns the result sorted top to
 * bottom without assigning it to Floors.
 */
using Matrix.Common;
using Prism.Mvvm;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Unity;

namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    /// Bindable state for one building. The count setters and Description raise PropertyChanged,
    /// while the flags, Index and the layout properties are plain auto-properties that notify no
    /// one.
    /// </summary>
    internal sealed class BuildingSchematic : BindableBase
    {
        private int _FloorCount;
        private int _BasementCount;
        private int _RoofTopCount;
        /// <summary>
        /// Created on the first read of Floors, so it is null only until that getter runs.
        /// </summary>
        private ObservableCollection<Floor> _Floors;

        public bool HasChanges { get; set; }
        public bool IsNew { get; set; }

        /// <summary>
        /// 1-based position in description order when built by CreateListFrom; otherwise whatever
        /// the caller passes.
        /// </summary>
        public System.Int32 Index { get; set; }

        /// <summary>
        /// Not assigned in this class, so both stay null until a caller sets them.
        /// </summary>
        public ObservableCollection<Column> BuildingSchematicLayout { get; set; }
        public List<Column> DeletedColumns { get; set; }

        /// <summary>
        /// RoofTopCount is not a parameter and starts at 0.
        /// </summary>
        public BuildingSchematic(int id, int floorCount, int basementCount, string description, int index, bool isNew = false)
        {
            ID = id;
            BasementCount = basementCount;
            Description = description;
            FloorCount = floorCount;
            HasChanges = false;
            IsNew = isNew;
            Index = index;
        }

        /// <summary>
        /// Copies ID, counts and description from the database record. HasChanges keeps its default
        /// false, and RoofTopCount stays 0 until LoadFloors finds a stored rooftop.
        /// </summary>
        public BuildingSchematic(DbBuildingDetails buildingDetails, int index, bool isNew = false)
        {
            ID = buildingDetails.ID;
            BasementCount = buildingDetails.BasementCount;
            Description = buildingDetails.Description;
            FloorCount = buildingDetails.FloorCount;
            IsNew = isNew;
            Index = index;
        }

        /// <summary>
        /// Sorts by Description before numbering, so records described "North" and "East" get
        /// indexes 2 and 1 respectively.
        /// </summary>
        public static List<BuildingSchematic> CreateListFrom(BuildingDetailsMatrixDBList listOfDbBuildingDetails, bool isNew = false)
        {
            var buildingSchematicList = new List<BuildingSchematic>();
            var index = 1;
            foreach (var dbBuilding in listOfDbBuildingDetails.OrderBy(x => x.Description))
            {
                buildingSchematicList.Add(new BuildingSchematic(dbBuilding, index, isNew));
                index++;
            }
            return buildingSchematicList;
        }

        public int ID { get; }

        public int FloorCount
        {
            get => _FloorCount;
            set
            {
                _FloorCount = value;
                this.RaisePropertyChanged(nameof(this.FloorCount));
            }
        }

        /// <summary>
        /// Text bridge for binding FloorCount to an edit box. Any string int.TryParse accepts,
        /// negative numbers included, becomes the new count.
        /// </summary>
        public string FloorCountStr
        {

            get => FloorCount.ToString();
            set
            {
                // When parsing fails the old value is written back, which leaves the count
                // unchanged but still raises PropertyChanged for FloorCount.
                var oldValue = this.FloorCount;
                if (int.TryParse(value, out var newVal))
                {
                    this.FloorCount = newVal;
                }
                else
                {
                    this.FloorCount = oldValue;
                }
                // Raised after either branch so the view re-reads the text; typing "abc" over 5
                // shows 5 again.
                this.RaisePropertyChanged(nameof(this.FloorCountStr));
            }
        }

        public int BasementCount
        {
            get => _BasementCount;
            set
            {
                _BasementCount = value;
                this.RaisePropertyChanged(nameof(this.BasementCount));
            }
        }


        /// <summary>
        /// Same parse-or-keep rule as FloorCountStr, applied to BasementCount.
        /// </summary>
        public string BasementCountStr
        {
            get => BasementCount.ToString();
            set
            {
                var oldValue = this.BasementCount;
                if (int.TryParse(value, out var newVal))
                {
                    this.BasementCount = newVal;
                }
                else
                {
                    this.BasementCount = oldValue;
                }
                this.RaisePropertyChanged(nameof(this.BasementCountStr));
            }
        }

        public int RoofTopCount
        {
            get => _RoofTopCount;
            set
            {
                _RoofTopCount = value;
                this.RaisePropertyChanged(nameof(this.RoofTopCount));
            }
        }

        /// <summary>
        /// Same parse-or-keep rule as FloorCountStr. LoadFloors only checks whether RoofTopCount is
        /// above zero, so 2 behaves like 1.
        /// </summary>
        public string RoofTopCountStr
        {
            get => RoofTopCount.ToString();
            set
            {
                var oldValue = this.RoofTopCount;
                if (int.TryParse(value, out var newVal))
                {
                    this.RoofTopCount = newVal;
                }
                else
                {
                    this.RoofTopCount = oldValue;
                }
                this.RaisePropertyChanged(nameof(this.RoofTopCountStr));
            }
        }

        public string Description { get => _Description; set { _Description = value; this.RaisePropertyChanged(nameof(this.Description)); } }
        private string _Description = string.Empty;

        /// <summary>
        /// The setter raises no change notification, and assigning null just makes the next read
        /// create a fresh empty collection.
        /// </summary>
        public ObservableCollection<Floor> Floors
        {
            get
            {
                if (_Floors == null) { _Floors = new ObservableCollection<Floor>(); }
                return _Floors;
            }
            set => _Floors = value;
        }

        /// <summary>
        /// Works on a copy of Floors, so the schematic's collection is untouched, though the Floor
        /// objects themselves are shared with it. Entries are classified by FloorNumber: "RT" is
        /// the rooftop, "B" a basement and anything else a level. Removed basements and levels with
        /// ID above 0 go to deletedFloors, while unsaved ones with ID 0 are simply dropped; a
        /// removed rooftop goes there regardless of its ID. New entries get ID 0 and the given
        /// delete command.
        /// </summary>
        internal static List<Floor> LoadFloors(BuildingSchematic buildingSchematic, IDataStore dataStore, ICommand deleteSelectedFloorCommand, List<Floor> deletedFloors)
        {
            var AllFloors = buildingSchematic.Floors.ToList();
            // The database is read only when no floors are held yet, so later calls reconcile the
            // in-memory list and keep its unsaved entries.
            if (AllFloors.Count == 0)
            {
                // FloorLevel 9999 maps to "RT", 0 or below to "B", and anything else to its
                // number. Levels 9999, 3 and -2 become "RT", "3" and "B".
                AllFloors =
                    dataStore.MatrixDb.FloorMappingGetList()
                    .Where(n => n.BuildingID == buildingSchematic.ID)
                    .Select(n => new Floor
                    {
                        ID = n.ID,
                        BuildingID = n.BuildingID,
                        IsReserved = false,
                        FloorNumber = n.FloorLevel == 9999
                        ? "RT"
                        : n.FloorLevel <= 0
                            ? "B"
                            : n.FloorLevel.ToString(),
                        FloorLabel = n.Description,
                        FloorLevel = n.FloorLevel,
                        DeleteSelectedFloorCommand = deleteSelectedFloorCommand
                    })
                    .ToList();
                // Determine if there is a Roof Top
                if (AllFloors.Any(f => f.FloorNumber == "RT"))
                {
                    // Turns on the rooftop count so the loaded rooftop survives the removal step
                    // below; this code never sets it back to 0.
                    buildingSchematic.RoofTopCount = 1;
                }
                if (AllFloors == null) { AllFloors = new List<Floor>(); }
            }
            // Null when the list has no rooftop; the next block may create one.
            Floor rooftop = AllFloors.FirstOrDefault(b => b.FloorNumber == "RT");
            // The new rooftop is not put in the list here. It is inserted near the end, once
            // basements and levels are settled.
            if (rooftop == null && buildingSchematic.RoofTopCount > 0)
            {
                // Add the rooftop
                rooftop = new Floor
                {
                    ID = 0,
                    BuildingID = buildingSchematic.ID,
                    IsReserved = false,
                    FloorNumber = "RT",
                    FloorLevel = 9999,
                    FloorLabel = "Rooftop",
                    DeleteSelectedFloorCommand = deleteSelectedFloorCommand,
                };
            }
            // A rooftop the counts no longer ask for is moved to deletedFloors and leaves the
            // list.
            if (rooftop != null && buildingSchematic.RoofTopCount == 0)
            {
                deletedFloors.Add(rooftop);
                AllFloors.Remove(rooftop);
            }
            var basements = AllFloors.Where(b => b.FloorNumber == "B").ToList();
            if (basements.Count > buildingSchematic.BasementCount)
            {
                // Keeps the first BasementCount basements in their current list order and removes
                // the rest; the sort only orders the removals. With four basements and
                // BasementCount 1, the last three in list order go.
                basements = basements.Skip(buildingSchematic.BasementCount).OrderBy(x => x.FloorLevel).ToList();
                foreach (var basement in basements)
                {
                    if (basement.ID > 0)
                    {
                        deletedFloors.Add(basement);
                    }
                    AllFloors.Remove(basement);
                }
            }
            else
            {
                // New basements continue numbering from the existing count. With one basement and
                // BasementCount 3, levels -2 and -3 labelled Basement-2 and Basement-3 are added.
                for (int i = basements.Count; i < buildingSchematic.BasementCount; i++)
                {
                    // Add a new Basement Level(s)
                    var base0 = new Floor
                    {
                        ID = 0,
                        BuildingID = buildingSchematic.ID,
                        IsReserved = false,
                        FloorNumber = "B",
                        FloorLevel = 0 - (i + 1),
                        FloorLabel = $"Basement-{(i + 1)}",
                        DeleteSelectedFloorCommand = deleteSelectedFloorCommand,
                    };
                    AllFloors.Add(base0);
                }
            }
            var levels = AllFloors.Where(b => b.FloorNumber != "B" && b.FloorNumber != "RT").ToList();
            if (levels.Count > buildingSchematic.FloorCount)
            {
                // Sorted by FloorLevel first, so the lowest FloorCount levels stay. Levels 1 to 5
                // with FloorCount 3 drop levels 4 and 5.
                levels = levels.OrderBy(x => x.FloorLevel).Skip(buildingSchematic.FloorCount).ToList();
                foreach (var level in levels)
                {
                    if (level.ID > 0)
                    {
                        deletedFloors.Add(level);
                    }
                    AllFloors.Remove(level);
                }
            }
            else
            {
                // Adds levels from count+1 up to FloorCount. Two existing levels and FloorCount 4
                // add levels 3 and 4, named Floor-3 and Floor-4.
                for (int i = levels.Count; i < buildingSchematic.FloorCount; i++)
                {
                    // Add a new Level(s)
                    var level = new Floor
                    {
                        ID = 0,
                        BuildingID = buildingSchematic.ID,
                        IsReserved = false,
                        FloorNumber = (i + 1).ToString(),
                        FloorLevel = (i + 1),
                        FloorLabel = $"Floor-{(i + 1)}",
                        DeleteSelectedFloorCommand = deleteSelectedFloorCommand,
                    };
                    AllFloors.Add(level);
                }
            }
            if (buildingSchematic.RoofTopCount > 0)
            {
                if (!AllFloors.Any(n => n.FloorNumber == "RT"))
                {
                    // Here rooftop is the one created above, since a rooftop already in the list
                    // would have been found. The insert position does not matter because of the
                    // final sort.
                    AllFloors.Insert(AllFloors.Count > 0 ? 1 : 0, rooftop);
                }
            }
            // Highest FloorLevel first, so the rooftop (9999) leads, then levels from the top
            // down, then basements from 0 downward.
            return AllFloors.OrderByDescending(x => x.FloorLevel).ToList();
        }
    }

    /// <summary>
    /// Plain data for one floor row. FloorNumber holds "RT", "B" or the level number as text, and
    /// each row carries the delete command so a view can bind it per item.
    /// </summary>
    internal class Floor
    {
        public int ID { get; set; }
        public int BuildingID { get; set; }
        public string FloorNumber { get; set; }
        public string FloorLabel { get; set; }
        public int FloorLevel { get; set; }
        public ICommand DeleteSelectedFloorCommand { get; set; }
        public bool IsReserved { get; set; }
    }
}
