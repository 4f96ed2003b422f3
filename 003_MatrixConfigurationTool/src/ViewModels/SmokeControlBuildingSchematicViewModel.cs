/*
 * Builds and maintains a grid-shaped smoke-control schematic of one building, where each floor is
 * a row and each layout column is a floor area holding device widgets. RefreshBuildingSchematic
 * rebuilds everything in a fixed order: column definitions, then floor rows from the floor
 * mappings, then areas and devices. That order matters because devices can only be placed into
 * areas that exist on already created floors. Edit and Delete run as bound commands: they change
 * the database through the data store and dialog service, patch the in-memory floors, then refresh
 * the floorplan screen linked to the device's icon. The _buildingId field is the filter that every
 * building query uses.
 */
using Matrix.Common;
using Matrix.Common.Db;
using Db = Matrix.Common.Db;
using Matrix.Common.Interop.LdcSharedKernel;
using Matrix.Common.Ui.Views;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace Matrix.ConfigurationTool.ViewModels
{
    internal sealed class SmokeControlBuildingSchematicViewModel : BindableBase
    {
        private string _buildingVisibility;
        /// <summary>
        /// Set only when a positive id reaches RefreshBuildingSchematic or AddDeviceToSchematic;
        /// until then it is 0, and the building queries match building id 0.
        /// </summary>
        private int _buildingId;
        public ObservableCollection<SchematicFloor> _floorCollection;
        /// <summary>
        /// Cache for the staircase image path, filled on the first read of StairImageResource.
        /// </summary>
        private string _stairImageResource;

        public SmokeControlBuildingSchematicViewModel(IDataStore dataStore, IMatrixFileSystem fileSystem, SystemFileLocator fileLocator, IDialogService dialogService, FloorplanScreenTreeViewModel floorplanScreenTreeView)
        {
            DataStore = dataStore;
            FileSystem = fileSystem;
            FileLocator = fileLocator;
            DialogService = dialogService;
            FloorplanScreenTreeView = floorplanScreenTreeView;

            // Both commands receive the clicked SmokeDevice widget as their parameter; a null
            // parameter is ignored by the handlers.
            EditCommand = new DelegateCommand<object>(Edit);
            DeleteCommand = new DelegateCommand<object>(Delete);

            // Starts empty so AddDeviceToSchematic can tell from a count of zero that no schematic
            // has been built yet.
            FloorCollection = new ObservableCollection<SchematicFloor>();
            

            ColumnDefinitions = new ObservableCollection<MatrixDataGridColumnInfo>();
           
        }

        public ICommand EditCommand { get; }
        public ICommand DeleteCommand { get; }
        public SystemFileLocator FileLocator { get; set; }
        public IDialogService DialogService { get; set; }
       
        public FloorplanScreenTreeViewModel FloorplanScreenTreeView { get; }

        public MatrixDataGridTemplateColumnInfo[] Columns { get; set; }

        public ObservableCollection<MatrixDataGridColumnInfo> ColumnDefinitions { get; }
      
        /// <summary>
        /// Fetches the full floor mapping list on each read and filters it by the current building;
        /// a null list yields null rather than an empty sequence.
        /// </summary>
        public IEnumerable<DbFloorMapping> CurrentBuildingFloors
        {
            get
            {
                var result = DataStore.MatrixDb.FloorMappingGetList();
                return result?.Where(map => map.BuildingID == _buildingId);
            }
        }

        /// <summary>
        /// The list is fetched on each property read, but the filter and sort are deferred and run
        /// again every time the result is enumerated. Sorting by column number keeps areas and grid
        /// columns in the same left-to-right order.
        /// </summary>
        public IEnumerable<DbBuildingSchematicsLayout> CurrentBuildingSchematicsLayout
        {
            get
            {
                return DataStore.MatrixDb.BuildingSchematicsLayoutGetList().Where(s => s.BuildingID == _buildingId).OrderBy(s=>s.ColumnNumber);
            }
        }
        public string StairImageResource
        {
            get
            {
                // Resolved once, then cached: a brand value of 0 picks Staircase.png and any other
                // value picks the alternative staircase image, both as paths built by
                // GetImageResource.
                return _stairImageResource ?? (_stairImageResource = Brand.Properties.Brand.Equals(0u) ?
                       GetImageResource("Staircase.png") : GetImageResource("StaircaseHoneywellBrand.png"));
            }
        }
        public string BuildingVisibility
        {
            get { return _buildingVisibility; }
            set
            {
                SetProperty(ref _buildingVisibility, value);
                // Runs on every set, so a change event under the field name is raised even when
                // SetProperty found the value unchanged.
                OnPropertyChanged(new PropertyChangedEventArgs("_buildingVisibility"));
            }
        }
        public ObservableCollection<SchematicFloor> FloorCollection
        {
            get { return _floorCollection; }
            set
            {
                // Edit, Delete and AddDeviceToSchematic assign a new collection here, which makes
                // the view rebind all floor rows.
                SetProperty(ref _floorCollection, value);
                OnPropertyChanged(new PropertyChangedEventArgs("_floorCollection"));
            }
        }

        private IDataStore DataStore { get; }
        private IMatrixFileSystem FileSystem { get; set; }

        /// <summary>
        /// Rebuilds ColumnDefinitions with one column per layout row of the current building, in
        /// column-number order. Clearing first keeps a rebuild from appending to the previous
        /// building's columns.
        /// </summary>
        private void CreateBuildingSchematicsLayout()
        {
            ColumnDefinitions.Clear();
            foreach (var item in CurrentBuildingSchematicsLayout)
            {
                var column = new MatrixDataGridTemplateBoundColumnInfo();
                
                // Label columns size to their content within 40 to 120 units; all other columns
                // share the remaining width equally through star sizing.
                if (item.ColumnType == (int)LayoutCustomizationViewModel.FloorTypes.Floor_Labels)
                {
                    column.Width = DataGridLength.Auto;
                    column.MaxWidth = 120;
                    column.MinWidth = 40;
                }
                else
                {
                    column.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
                }
                
                // FloorArea is the default cell template, and staircase, shaft and label columns
                // override it below.
                column.CellTemplateName = "FloorArea";
                if (item.ColumnType == (int)LayoutCustomizationViewModel.FloorTypes.Staircase)
                {
                    column.CellTemplateName = "FloorAreaStairs";
                }
                else if (item.ColumnType == (int)LayoutCustomizationViewModel.FloorTypes.Shaft)
                {
                    column.CellTemplateName = "FloorAreaShaft";
                }
                else if (item.ColumnType == (int)LayoutCustomizationViewModel.FloorTypes.Floor_Labels)
                {
                    column.CellTemplateName = "FloorAreaLabel";
                }

                // The column number picks which area property of a floor row the cell binds to.
                // Only numbers 1 to 5 are mapped; any other number leaves the binding path unset.
                if (item.ColumnNumber == 1)
                {
                    column.TemplateBindingPath = "FirstArea";
                }
                else if (item.ColumnNumber == 2)
                {
                    column.TemplateBindingPath = "SecondArea";
                }
                else if (item.ColumnNumber == 3)
                {
                    column.TemplateBindingPath = "ThirdArea";
                }
                else if (item.ColumnNumber == 4)
                {
                    column.TemplateBindingPath = "FourthArea";
                }
                else if (item.ColumnNumber == 5)
                {
                    column.TemplateBindingPath = "FifthArea";
                }
               
                ColumnDefinitions.Add(column);
            }

        }

        /// <summary>
        /// The device's icon key, smoke-control record and building are read before the dialog
        /// opens, because the dialog may move the device and the old floor and area are needed to
        /// remove its widget.
        /// </summary>
        private void Edit(object e)
        {
            if (e == null)
                return;
            var device = (SmokeDevice)e;
            
            var iconKey = DataStore.MatrixDb.GetDeviceIconList().Where(x => x.DeviceKey == device.DeviceId).Select(y => y.IconKey).FirstOrDefault();
            var ExisitingsmokeDevice = DataStore.MatrixDb.SmokeControlDeviceGetList().FirstOrDefault(c => c.DeviceID == device.DeviceId);
            // The building is found indirectly: the device's floor id is matched to a floor
            // mapping, and that mapping carries the building id.
            var ExisitingParentBuildingID = DataStore.MatrixDb.FloorMappingGetList().FirstOrDefault(d => d.ID == ExisitingsmokeDevice.FloorID).BuildingID;
            var iconResults = new DbIcon();
            DataStore.MatrixDb.GetIcon(ref iconResults, iconKey);
            var Resultsresponse = DialogService.EditSmokeControlIcon(DataStore, FileLocator,_buildingId, device.DeviceId, false, iconResults);
            // A null dialog result leaves both the database view and the schematic untouched.
            if (Resultsresponse != null)
            {
                // Re-read after the dialog so the new floor, area and device data are used when
                // placing the widget.
                var ModifiedsmokeDevice = DataStore.MatrixDb.SmokeControlDeviceGetList().FirstOrDefault(c => c.DeviceID == device.DeviceId);
                var device1 = DataStore.MatrixDb.GetDeviceList().FirstOrDefault(c => c.DeviceKey == device.DeviceId);
                var ModifiedParentBuildingID = DataStore.MatrixDb.FloorMappingGetList().FirstOrDefault(d => d.ID == ModifiedsmokeDevice.FloorID).BuildingID;
                
                if (ExisitingParentBuildingID == ModifiedParentBuildingID)
                { 
                // The new collection holds the same floor objects, so the removals below change
                // the shown floor areas directly. The reassignment afterwards only triggers the
                // rebind.
                var floor = new ObservableCollection<SchematicFloor>(FloorCollection.ToList());
                    var deviceSelected = floor.Where(c => c.FloorId == ExisitingsmokeDevice.FloorID).FirstOrDefault().FloorAreas.FirstOrDefault(f => f.FloorAreaId == ExisitingsmokeDevice.FloorAreaID).Widgets?.FirstOrDefault(c => c.DeviceId == device.DeviceId);
                    floor.Where(c => c.FloorId == ExisitingsmokeDevice.FloorID).FirstOrDefault().FloorAreas.FirstOrDefault(f => f.FloorAreaId == ExisitingsmokeDevice.FloorAreaID).Widgets?.Remove(deviceSelected);
                    // When the old area has no visible widgets left, its VisibleWidgets is set to
                    // null instead of being kept as an empty list.
                    if (floor.Where(c => c.FloorId == ExisitingsmokeDevice.FloorID).FirstOrDefault().FloorAreas.FirstOrDefault(f => f.FloorAreaId == ExisitingsmokeDevice.FloorAreaID).VisibleWidgets?.Count == 0)
                    {
                        floor.Where(c => c.FloorId == ExisitingsmokeDevice.FloorID).FirstOrDefault().FloorAreas.FirstOrDefault(f => f.FloorAreaId == ExisitingsmokeDevice.FloorAreaID).VisibleWidgets = null;
                    }
                    FloorCollection = floor.ToObservableCollection();
                    
                    var iconScreenResult = DataStore.MatrixDb.GetIconScreenList().Where(x => x.IconKey == iconKey).FirstOrDefault();
                    // The old widget was removed above, so AddDeviceToSchematic's duplicate check
                    // by device id does not block adding a fresh widget at the new floor and area.
                    AddDeviceToSchematic(ModifiedsmokeDevice, device1, _buildingId);
                    // Only a positive screen key leads to a floorplan screen refresh.
                    if (iconScreenResult.ScreenKey > 0)
                    {
                        FloorplanScreenTreeView.RefreshScreen(iconScreenResult.ScreenKey);
                    }
                }
                else
                {
                    // The device now belongs to another building, so rebuilding the current
                    // building from the database drops its widget from this view.
                    RefreshBuildingSchematic(_buildingId);
                    var iconScreenResult = DataStore.MatrixDb.GetIconScreenList().Where(x => x.IconKey == iconKey).FirstOrDefault();

                    if (iconScreenResult.ScreenKey > 0)
                    {
                        FloorplanScreenTreeView.RefreshScreen(iconScreenResult.ScreenKey);
                    }
                }


            }
        }

        /// <summary>
        /// The icon and its screen link are looked up before DeleteIcon runs, because the screen
        /// key is still needed afterwards for the refresh.
        /// </summary>
        private void Delete(object e)
        {
            if (e == null)
                return;
            var smokeDevice = (SmokeDevice) e;
            var iconResults = new DbIcon();

            var dbDeviceIcon = DataStore.MatrixDb.GetDeviceIconList().FirstOrDefault(x => x.DeviceKey == smokeDevice.DeviceId);
            var iconScreenResult = DataStore.MatrixDb.GetIconScreenList().FirstOrDefault(x => x.IconKey == dbDeviceIcon.IconKey);
            DataStore.MatrixDb.GetIcon(ref iconResults, dbDeviceIcon.IconKey);
            DataStore.MatrixDb.DeleteIcon(ref iconResults);

            var device = DataStore.MatrixDb.GetDeviceList().FirstOrDefault(x => x.DeviceKey == smokeDevice.DeviceId);
            DataStore.MatrixDb.DeleteDevice(ref device);

            // The delete call receives a record that carries only the device id.
            var smokeDevice1 = new DbSmokeControlDevice {DeviceID = device.DeviceKey};
            var dbSmokeDevice = DataStore.MatrixDb.SmokeControlDeviceGetByID(device.DeviceKey);
            // Floor and area ids are read before SmokeControlDeviceDelete runs, because
            // DeleteDeviceUpdate needs them afterwards to find the widget in FloorCollection.
            var floorID = DataStore.MatrixDb.SmokeControlDeviceGetByID(device.DeviceKey).FloorID;
            var floorAreaID = DataStore.MatrixDb.SmokeControlDeviceGetByID(device.DeviceKey).FloorAreaID;
            DataStore.MatrixDb.SmokeControlDeviceDelete(ref smokeDevice1);
           
            DeleteDeviceUpdate(dbSmokeDevice,device,floorAreaID,floorID);
            if (iconScreenResult.ScreenKey > 0)
            {
                FloorplanScreenTreeView.RefreshScreen(iconScreenResult.ScreenKey);
            }
        }

        /// <summary>
        /// A non-positive id clears and collapses the schematic but leaves _buildingId unchanged. A
        /// positive id stores the id, shows the view and runs the three build steps; areas and
        /// devices come last because they are attached to floor rows created just before.
        /// </summary>
        public void RefreshBuildingSchematic(int buildingId)
        {
            FloorCollection.Clear();
            BuildingVisibility = "Collapsed";
            if (buildingId > 0)
            {
                _buildingId = buildingId;
                BuildingVisibility = "Visible";
                CreateBuildingSchematicsLayout();
                CreateFloors(buildingId);
                LoadSmokeControlDevicesOnFloors();
            }
        }

        /// <summary>
        /// Removes the widget with the record's device id from the given floor area, then assigns a
        /// copied collection so the view rebinds.
        /// </summary>
        private void DeleteDeviceUpdate(DbSmokeControlDevice dbSmokeDevice, DbDevice device, int floorAreaID, int floorID)
        {
                var floor = new ObservableCollection<SchematicFloor>(FloorCollection.ToList());
                var deviceSelected = floor.FirstOrDefault(c => c.FloorId == floorID).FloorAreas.FirstOrDefault(f => f.FloorAreaId == floorAreaID).Widgets.FirstOrDefault(c => c.DeviceId == dbSmokeDevice.DeviceID);
                floor.FirstOrDefault(c => c.FloorId == floorID).FloorAreas.FirstOrDefault(f => f.FloorAreaId == floorAreaID).Widgets.Remove(deviceSelected);
                FloorCollection = floor.ToObservableCollection();
                    
        }
   

        /// <summary>
        /// When no floors are loaded yet, the whole schematic is built first. That build may
        /// already include this device from the database, which is why the add below is skipped for
        /// an existing device id.
        /// </summary>
        public void AddDeviceToSchematic(DbSmokeControlDevice dbSmokeDevice, DbDevice device, int buildingID)
        {
            BuildingVisibility = "Collapsed";
            if (buildingID > 0)
            {
                _buildingId = buildingID;
                BuildingVisibility = "Visible";
                if (FloorCollection.Count().Equals(0))
                {
                    CreateBuildingSchematicsLayout();
                    CreateFloors(buildingID);
                    LoadSmokeControlDevicesOnFloors();
                }

                var floor = new ObservableCollection<SchematicFloor>(FloorCollection.ToList());
                var selectedFloor = floor.FirstOrDefault(c => c.FloorId == dbSmokeDevice.FloorID);
                var selectFloorArea = selectedFloor.FloorAreas.FirstOrDefault(f => f.FloorAreaId == dbSmokeDevice.FloorAreaID);
                // Areas without devices get no widget list during loading, so one is created on
                // the first add.
                if (selectFloorArea.Widgets == null)
                {
                    selectFloorArea.Widgets = new ObservableCollection<SmokeDevice>();
                }
                var smokeDevice = new SmokeDevice(dbSmokeDevice, device, FileSystem);
                if (!selectFloorArea.Widgets.Any(w => w.DeviceId == dbSmokeDevice.DeviceID))
                {
                    selectFloorArea.Widgets.Add(smokeDevice);
                }
                // Recomputes the floor's visible widgets so the new widget appears in its row.
                selectedFloor.UpdateVisibleWidgets();
                FloorCollection = floor;
            }
        }

        private void CreateFloors(int buildingId)
        {
            // Sorting by level in descending order puts the highest floor in row 0, so the grid
            // reads top to bottom like the building.
            var floorList = DataStore.MatrixDb.FloorMappingGetListByBuildingID(buildingId)?.OrderByDescending(f => f.FloorLevel).ToList();
            if (floorList == null || floorList.Count == 0) return;

            foreach (var floorMap in floorList)
            {
                var schematicFloor = new SchematicFloor { FloorId = floorMap.ID, FloorNmuber = floorMap.FloorLevel, Description = floorMap.Description};             
                FloorCollection.Add(schematicFloor);
            }
            // The bottom row is marked first. For example, levels 9999, 3, 2 and 1 give rows in
            // that order, and the level 1 row gets IsFirst.
            FloorCollection.LastOrDefault().IsFirst = true;

            // Special case for Roof
            if (FloorCollection.FirstOrDefault().FloorNmuber == 9999 && FloorCollection.Count > 1)
            {
                // In that example row 0 is level 9999, so the level 3 row gets IsLast. With levels
                // 5 and 1, row 0 (level 5) gets IsLast instead.
                FloorCollection[1].IsLast = true;
            }
            else
            {
                FloorCollection.FirstOrDefault().IsLast = true;
            }
        }

        /// <summary>
        /// Gives every floor one FloorArea per layout column, then fills areas with widgets built
        /// from the smoke-control records on that floor. Floors must already be in FloorCollection.
        /// </summary>
        private void LoadSmokeControlDevicesOnFloors()
        {
            var buildingSchematicsLayout = CurrentBuildingSchematicsLayout;
            // Only fan, damper and operation devices are keyed here. A record whose device key is
            // absent makes the dictionary indexer below throw KeyNotFoundException.
            var devicesDictionary = DataStore.MatrixDb.GetDeviceList()
                    .Where(d => d.DeviceType.In(Db.DeviceType.SmokeControl_Fan, Db.DeviceType.SmokeControl_Damper, Db.DeviceType.SmokeControl_Operation))
                    .ToDictionary(d => d.DeviceKey, d => d);
            // Records with a floor id of 0 or less are not placed on any floor and are skipped.
            var smokeControlDeviceList = DataStore.MatrixDb.SmokeControlDeviceGetList().Where(d => d.FloorID > 0);

            foreach (var floor in FloorCollection)
            {
                floor.FloorAreas = new ObservableCollection<FloorArea>();
                foreach (var areaLayout in buildingSchematicsLayout)
                {
                    var stairImage = string.Empty;
                    // Staircase columns show the stair image on every floor except the one with
                    // level 9999, which gets an empty image path.
                    if (areaLayout.ColumnType == (int)LayoutCustomizationViewModel.FloorTypes.Staircase && floor.FloorNmuber != 9999)
                    {
                        stairImage = StairImageResource;
                    }
                    floor.FloorAreas.Add( new FloorArea
                    {
                        FloorAreaId = areaLayout.ID,
                        FloorAreaType = areaLayout.ColumnType,
                        FloorAreaOrder = areaLayout.ColumnNumber,
                        StairImage = stairImage,
                        ParentFloor = floor
                    });

                }

                var floorDevices = smokeControlDeviceList.Where(d => d.FloorID == floor.FloorId);
                // Floors without devices keep their areas, each with a null Widgets list.
                if (floorDevices == null || floorDevices.Count() == 0)
                    continue;

                foreach (var floorArea in floor.FloorAreas.OrderBy(f => f.FloorAreaOrder))
                {
                    var areaDevices = floorDevices.Where(d => d.FloorAreaID == floorArea.FloorAreaId);

                    if (areaDevices == null || areaDevices.Count() == 0)
                        continue;

                    // A widget list is created only for areas that have at least one device.
                    floorArea.Widgets = new ObservableCollection<SmokeDevice>();

                    foreach (var smokeDeviceEntry in areaDevices)
                    {
                        var deviceEntry = devicesDictionary[smokeDeviceEntry.DeviceID];

                        var smokeDevice = new SmokeDevice(smokeDeviceEntry, deviceEntry, FileSystem);

                        floorArea.Widgets.Add(smokeDevice);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a path under Resources\Images beside the running assembly; for example,
        /// Staircase.png resolves to the assembly directory followed by
        /// Resources\Images\Staircase.png.
        /// </summary>
        public string GetImageResource(string fileName)
        {
            return Matrix.Common.FileSystem.CombinePaths(FileSystem.Pc.CurrentAssemblyDirectory, $"Resources\\Images\\{fileName}");
        }
    }
}
