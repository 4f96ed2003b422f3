/*
 * Edits the floor layout of one building and saves it both as floor-mapping rows and as a screen
 * record. The constructor builds the building selector first, then the floor-count selector, then
 * calls OnBuildingChange. That call reads the stored mappings to preset the floor count and the
 * Floors list. Changing the floor count calls UpdateFloors, which rebuilds Floors as basement "B",
 * numbered floors and roof "RT". Save replaces all of the building's mapping rows with Floors,
 * then writes the screen and its properties.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Honeywell.Ldc.Ui;
using Matrix.Common;
using Unity;

namespace Matrix.ConfigurationTool.ViewModels
{
    internal sealed class SmokeCtrlVwFlrConfigWindowViewModel : EditorViewModel<ScreenViewModel>
    {
        /// <summary>
        /// Upper bound used to build the floor-count choices, which run from 0 to 175.
        /// </summary>
        public const int MaxNbrOfFloors = 200;

        IDataStore _dataStore;
        IPluginFileReader _pluginFileReader;
        private SingleSelectionViewModel<NamedValueViewModel> _Buildings;
        private SingleSelectionViewModel<NamedValueViewModel> _NumberOfFloors;
        /// <summary>
        /// Ordered list shown to the user: basement first, then numbered floors, then the roof.
        /// </summary>
        private List<Floor> _Floors;

        /// <summary>
        /// Starts as NotSaved and is replaced only by a successful Save.
        /// </summary>
        public ScreenPropertiesEditorResult Result { get; set; } = ScreenPropertiesEditorResult.NotSaved;

        private ScreenDatabase Database { get; }

        public int Id { get; set; }


        public SingleSelectionViewModel<NamedValueViewModel> Buildings
        {
            get
            {
                return _Buildings;
            }
            set
            {
                SetProperty(ref _Buildings, value);
            }
        }

        public SingleSelectionViewModel<NamedValueViewModel> NumberOfFloors
        {
            get
            {
                return _NumberOfFloors;
            }
            set
            {
                SetProperty(ref _NumberOfFloors, value);
            }
        }



        public string ParentName { get; }

        private int ParentId { get; }

        /// <summary>
        /// The getter creates an empty list on first read, so bindings never see null.
        /// </summary>
        public List<Floor> Floors
        {
            get
            {
                if (_Floors == null)
                {
                    _Floors = new List<Floor>();
                }

                return _Floors;
            }
            set
            {
                SetProperty(ref _Floors, value);
            }
        }
        private IDialogService DialogService { get; }

        public bool IsSaved { get; private set; }

        public bool IsNew { get; }

        public ObservableCollection<ScreenPropertyViewModel> Properties { get; } = new ObservableCollection<ScreenPropertyViewModel>();

        public ICancelCommand SaveCommand { get; }

        /// <summary>
        /// The order matters: Buildings must exist before OnBuildingChange reads Buildings.Value.
        /// OnBuildingChange replaces the zero floor count set just before it.
        /// </summary>
        public SmokeCtrlVwFlrConfigWindowViewModel(IDataStore dataStore, IDialogService dialogService,
            ScreenViewModel item, int parentId, int buildingID, string parentName)
            : base(item, item.Save)
        {
            _dataStore = dataStore;
            DialogService = dialogService;
            Database = new ScreenDatabase(dataStore.MatrixDb);
            ParentId = parentId;
            ParentName = parentName;
            SaveCommand = new DelegateCancelCommand(Save);

            _pluginFileReader = _dataStore.PluginFile;

            UpdateBuildings(buildingID);

            UpdateNumberOfFloors(0);

            OnBuildingChange();
        }

        /// <summary>
        /// Builds a fixed building list valued 0 to 7, with "(None)" as 0, and selects the entry
        /// whose value equals buildingId. If no entry matches, the selection is null.
        /// </summary>
        void UpdateBuildings(int buildingId)
        {
            List<NamedValueViewModel> buildingList = new List<NamedValueViewModel>();
            int value = 0;
            buildingList.Add(new NamedValueViewModel(value, "(None)"));
            buildingList.Add(new NamedValueViewModel(++value, "Office Building North"));
            buildingList.Add(new NamedValueViewModel(++value, "Office Building South"));
            buildingList.Add(new NamedValueViewModel(++value, "Office Building East"));
            buildingList.Add(new NamedValueViewModel(++value, "Office Building West"));
            buildingList.Add(new NamedValueViewModel(++value, "Storage Building"));
            buildingList.Add(new NamedValueViewModel(++value, "Warehouse Building"));
            buildingList.Add(new NamedValueViewModel(++value, "Garage Building"));

            var selectedBuilding = buildingList.FirstOrDefault(n => n.Value == buildingId);

            Buildings = new SingleSelectionViewModel<NamedValueViewModel>(
                selectedBuilding,
                buildingList,
                OnBuildingChange);
        }

        /// <summary>
        /// Offers floor counts 0 to 175 and selects floorNbr. The OnFloorNumberChange callback
        /// rebuilds Floors when the user picks another count.
        /// </summary>
        void UpdateNumberOfFloors(int floorNbr)
        {
            List<NamedValueViewModel> floorNumberList = new List<NamedValueViewModel>();
            for (int floor = 0; floor < MaxNbrOfFloors - 24; floor++)
            {
                floorNumberList.Add(new NamedValueViewModel(floor, floor.ToString()));
            }

            var selectedFlrNbr = floorNumberList.FirstOrDefault(n => n.Value == floorNbr);

            NumberOfFloors = new SingleSelectionViewModel<NamedValueViewModel>(
                selectedFlrNbr,
                floorNumberList,
                OnFloorNumberChange);
        }

        /// <summary>
        /// Starts from the stored mappings for the selected building. Stored level 9999 becomes
        /// "RT" and level 0 becomes "B". Missing basement or roof entries are created with default
        /// labels, and the roof is pulled out so it can be appended last.
        /// </summary>
        void UpdateFloors(int numberOfFloors)
        {
            var floorList = _dataStore.MatrixDb.FloorMappingGetList()
                .Where(n => n.BuildingID == Buildings.Value?.Value)
                .Select(n => new Floor
                {
                    FloorNumber = n.FloorLevel == 9999 ? "RT" : n.FloorLevel == 0 ? "B" : n.FloorLevel.ToString(),
                    FloorLabel = n.Description
                }).ToList();

            if (floorList == null)
            {
                floorList = new List<Floor>();
            }

            var basement = floorList.Where(b => b.FloorNumber == "B").FirstOrDefault();
            if (basement == null)
            {
                basement = new Floor { FloorNumber = "B", FloorLabel = "Basement" };
            }

            var roof = floorList.Where(b => b.FloorNumber == "RT").FirstOrDefault();
            if (roof == null)
            {
                roof = new Floor { FloorNumber = "RT", FloorLabel = "Roof Top" };
            }
            else
            {
                floorList.Remove(roof);
            }

            // Stored floors above the requested count are dropped; with zero floors only basement
            // and roof remain.
            floorList.RemoveAll(f => int.TryParse(f.FloorNumber, out int level) && level > numberOfFloors);
            // Worked example with no stored rows and numberOfFloors 3: the list is empty, so the
            // basement is added and the loop runs i = 0..2. That adds floors "1", "2" and "3" with
            // "Floor-n" labels, and then "RT", giving B,1,2,3,RT. With stored B,1,2 and a count of
            // 3, indx is 2, so only floor "3" is added.
            if (numberOfFloors >= 0)
            {
                int indx = 0;
                if (floorList.Count == 0)
                {
                    floorList.Add(basement);
                }
                else
                {
                    indx = floorList.Count - 1;
                }

                for (var i = indx; i < numberOfFloors; i++)
                {
                    string floorNbr = (i + 1).ToString();
                    Floor flr = floorList.Where(b => b.FloorNumber == floorNbr).FirstOrDefault();
                    if (flr == null)
                    {
                        flr = new Floor { FloorNumber = floorNbr, FloorLabel = $"Floor-{floorNbr}" };
                    }

                    floorList.Add(flr);
                }

                floorList.Add(roof);
            }

            Floors = floorList;
            // Raised explicitly in addition to the Floors setter's notification.
            RaisePropertyChanged(nameof(Floors));
        }

        /// <summary>
        /// Counts the stored mapping rows for the selected building and subtracts two for the
        /// basement and roof. For example, B,1,2,3,RT gives 5 - 2 = 3. It then resets the
        /// floor-count selector and Floors to that number.
        /// </summary>
        private void OnBuildingChange()
        {
            var nFlrs = _dataStore.MatrixDb.FloorMappingGetList()
                .Where(n => n.BuildingID == Buildings.Value?.Value)
                .Select(n => new Floor
                {
                    FloorNumber = n.FloorLevel == 9999 ? "RT" : n.FloorLevel == 0 ? "B" : n.FloorLevel.ToString(),
                    FloorLabel = n.Description
                }).ToList().Count();

            nFlrs = nFlrs >= 2 ? nFlrs - 2 : nFlrs;
            UpdateNumberOfFloors(nFlrs);
            UpdateFloors(nFlrs);
        }

        private void OnFloorNumberChange()
        {
            // Reads the selected count through _NumberOfFloors.Value, so a null selection would
            // throw here.
            UpdateFloors(_NumberOfFloors.Value.Value);
        }

        private void OnFloorsChange()
        {
        }

        /// <summary>
        /// Deletes every stored floor mapping for the selected building before inserting one row
        /// per entry in Floors. If a delete fails, an exception is thrown, and any rows already
        /// deleted stay deleted.
        /// </summary>
        private bool Save(bool ignoreIsRequired)
        {
            if (!Validate())
            {
                return false;
            }

            bool isNew = IsNew;

            //Update Floor Mapping DB
            var flrMapList = _dataStore.MatrixDb.FloorMappingGetList()
                .Where(n => n.BuildingID == Buildings.Value?.Value).ToList();

            foreach (var flr in flrMapList)
            {
                var flrMap = flr;
                if (!_dataStore.MatrixDb.FloorMappingDelete(ref flrMap))
                {
                    throw new Exception($"Failed to Floor Mapping ({flr.Description} - {flr.FloorLevel})");
                }
            }

            foreach (var flr in Floors)
            {
                DbFloorMapping newFlr = new DbFloorMapping();
                uint floorNbr = 0;
                // Converts labels back to stored levels: "RT" becomes 9999, "B" becomes 0, and
                // anything else is parsed as an unsigned number.
                if (flr.FloorNumber == "RT")
                {
                    floorNbr = 9999;
                }
                else if (flr.FloorNumber == "B")
                {
                    floorNbr = 0;
                }
                else
                {
                    floorNbr = uint.Parse(flr.FloorNumber);
                }

                _dataStore.MatrixDb.FloorMappingNew(ref newFlr, (uint)Buildings.Value.Value, floorNbr, flr.FloorLabel);
            }

            bool writePluginFile = false;
            List<ExtractMatch> extractMatches = new List<ExtractMatch>();
            // An Id of 0 means there is no existing screen, so no stale properties need removing.
            DbScreenExtended originalScreen = Id == 0 ? null : Database.GetScreen(Id);
            // The screen name joins the building name and value; for example, building 5 gives
            // "Storage Building - 5".
            string newScreenName = $"{Buildings.Value.Name} - {Buildings.Value.Value}";

            //Write
            Id = Database.Write(Id, ParentId, Buildings.Value.Value, newScreenName, string.Empty);

            // Deletes the properties stored on the original screen whose keys no longer appear in
            // Properties. The remaining properties are then written against the returned Id.
            if (originalScreen != null)
            {
                HashSet<int> currentPropertyIds = Properties.Select(p => p.Id).ToHashSet();
                originalScreen.Properties
                    .Where(p => !currentPropertyIds.Contains(p.ScreenPropertyKey))
                    .Select(p => p.ScreenPropertyKey)
                    .ToList()
                    .ForEach(Database.DeleteScreenProperty);
            }

            Properties.ForEach(p => Database.UpdateScreenProperty(p.Id, Id, p.Name, p.Value));

            Result = new ScreenPropertiesEditorResult(Id, newScreenName, string.Empty, extractMatches, writePluginFile);

            return true;
        }

        private bool Validate()
        {
            return true;
        }
    }
}
