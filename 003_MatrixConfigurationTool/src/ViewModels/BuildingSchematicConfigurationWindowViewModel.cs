/*
 * Backs a window for editing building schematics, each with regular floors, basements, a rooftop
 * count and a column layout. Data loaded from the data store at construction is edited in memory:
 * edits set HasChanges or IsNew on each schematic, and removals are queued in
 * DeletedBuildingSchematics and DeletedFloors. Save writes to the database only when HasChanges is
 * true and Validate finds no problem. It first deletes queued schematics and floors, then writes
 * each changed or new schematic with its layout columns and floors. The selection lives in a
 * SingleSelectionViewModel that UpdateBuildingSchematics replaces whenever the list changes, and
 * bindings are refreshed by raising "BuildingSchematics".
 */
using Matrix.Common;
using Matrix.Common.Interop.LdcSharedKernel;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Matrix.ConfigurationTool.ViewModels
{
    internal sealed class BuildingSchematicConfigurationWindowViewModel : BindableBase
    {
        private IDataStore _dataStore;
        private IPluginFileReader _pluginFileReader;
        private IMatrixFileSystem _fileSystem;
        /// <summary>
        /// Holds both the list of schematics and the current selection. It is replaced, not edited
        /// in place, each time the list changes, so any code holding an old instance sees stale
        /// data.
        /// </summary>
        private SingleSelectionViewModel<BuildingSchematic> _BuildingSchematics;
        /// <summary>
        /// Only schematics that already had a database ID are queued here, and they are deleted
        /// from the database only during Save. While this list is non-empty,
        /// UpdateBuildingSchematics no longer reloads schematics from the database.
        /// </summary>
        private List<BuildingSchematic> DeletedBuildingSchematics;
        /// <summary>
        /// Shared pending-delete list for floors. RemoveTopFloor, DeleteSelectedFloor and
        /// DeleteBuildingSchematic add to it, LoadFloors receives it, and Save removes each entry
        /// through DeleteFloorFromDb.
        /// </summary>
        private List<Floor> DeletedFloors;
        private bool _buttonVisibility;
        /// <summary>
        /// ID of the schematic to select after loading; a value of zero or less leaves nothing
        /// preselected.
        /// </summary>
        private int BuildingId;
        /// <summary>
        /// Becomes true when schematics exist after loading or when one is added, and becomes false
        /// when the last one is deleted.
        /// </summary>
        public bool ButtonVisibility
        {
            get
            {
                return _buttonVisibility;
            }
            set
            {
                SetProperty(ref _buttonVisibility, value);
                OnPropertyChanged(new PropertyChangedEventArgs("_buttonVisibility"));
            }
        }
        /// <summary>
        /// True when any schematic is flagged changed or new, or when any deletion is pending. For
        /// example, deleting one saved floor and doing nothing else still gives true, because
        /// DeletedFloors then holds one entry.
        /// </summary>
        public bool HasChanges
        {
            get
            {
                bool hasChanges = false;
                hasChanges = _BuildingSchematics.Values.Where(bs => bs.HasChanges || bs.IsNew).Count() > 0;

                if (!hasChanges)
                    hasChanges = (DeletedFloors.Count > 0 || DeletedBuildingSchematics.Count > 0) ? true : false;
                return hasChanges;
            }
        }

        /// <summary>
        /// Reads through the lazy BuildingSchematics getter, so the first call can trigger a
        /// database load.
        /// </summary>
        public bool HasBuildingSchematics
        {
            get
            {
                return BuildingSchematics.Values.Count > 0;
            }
        }

        /// <summary>
        /// Builds the list on first read when the field is still null. Later reads return whatever
        /// instance UpdateBuildingSchematics or DeleteBuildingSchematic last stored.
        /// </summary>
        public SingleSelectionViewModel<BuildingSchematic> BuildingSchematics
        {
            get
            {
                if (_BuildingSchematics == null)
                {
                    UpdateBuildingSchematics();
                }
                return _BuildingSchematics;
            }
        }
        private IDialogService DialogService { get; }
        public ICommand SchematicLabelChangedCommand { get; }
        public ICommand FloorCountChangedCommand { get; }
        public ICancelCommand SaveCommand { get; }
        public ICancelCommand CancelCommand { get; }
        public ICommand AddFloorToTopCommand { get; }
        public ICommand RemoveTopFloorCommand { get; }
        public ICommand AddBuildingSchematicCommand { get; }
        public ICommand CopyBuildingSchematicCommand { get; }
        public ICommand DeleteBuildingSchematicCommand { get; }

        public ICommand EditLayoutCommand { get; }

        /// <summary>
        /// Passed to every floor through LoadFloors, so a floor row can run DeleteSelectedFloor,
        /// which acts on SelectedFloor.
        /// </summary>
        private ICommand _DeleteSelectedFloorCommand { get; }
        public Floor SelectedFloor { get; set; }

        /// <summary>
        /// The two delete lists must exist before Load runs. UpdateBuildingSchematics reads
        /// DeletedBuildingSchematics.Count and LoadFloors receives DeletedFloors, so creating them
        /// later would cause a null reference during construction.
        /// </summary>
        public BuildingSchematicConfigurationWindowViewModel(IDataStore dataStore, int buildingId, IMatrixFileSystem fileSystem, IDialogService dialogService)
        {
            _dataStore = dataStore;
            DialogService = dialogService;
            _fileSystem = fileSystem;
            BuildingId = buildingId;
            SelectedFloor = new Floor();
            SaveCommand = new DelegateCancelCommand(Save);
            CancelCommand = new DelegateCancelCommand(Cancel);
            AddBuildingSchematicCommand = new DelegateCommand(AddBuildingSchematic);
            CopyBuildingSchematicCommand = new DelegateCommand(CopyBuildingSchematic);
            DeleteBuildingSchematicCommand = new DelegateCommand(DeleteBuildingSchematic);
            EditLayoutCommand = new DelegateCommand(EditLayout);
            SchematicLabelChangedCommand = new DelegateCommand<string>(OnSchematicLabelChanged);
            AddFloorToTopCommand = new DelegateCommand(AddFloorToTop);
            RemoveTopFloorCommand = new DelegateCommand(RemoveTopFloor);
            _DeleteSelectedFloorCommand = new DelegateCommand(DeleteSelectedFloor);
            DeletedFloors = new List<Floor>();
            DeletedBuildingSchematics = new List<BuildingSchematic>();
            _pluginFileReader = _dataStore.PluginFile;
            Load();
        }

        /// <summary>
        /// Builds the schematic list and then, for every schematic, clears its change flag, reloads
        /// its floors and rebuilds its layout from the layout rows stored for its ID. After that it
        /// shows the buttons if any schematic exists and preselects BuildingId when that is
        /// positive.
        /// </summary>
        private void Load()
        {
            UpdateBuildingSchematics();
            UpdateFloors();
            foreach(BuildingSchematic bs in _BuildingSchematics.Values)
            {
                // Cleared so that a freshly loaded window reports no unsaved changes to
                // HasChanges, Cancel and Save.
                bs.HasChanges = false;
                bs.Floors = new ObservableCollection<Floor>(BuildingSchematic.LoadFloors(bs, _dataStore, _DeleteSelectedFloorCommand, DeletedFloors));
                bs.BuildingSchematicLayout = new ObservableCollection<Column>();
                // Reads the whole layout table for each schematic, keeps only the rows whose
                // BuildingID matches, and adds them in ColumnNumber order. For example, stored
                // columns 3, 1, 2 are added as 1, 2, 3.
                _dataStore.MatrixDb.BuildingSchematicsLayoutGetList().Where(x => x.BuildingID == bs.ID).OrderBy((DbBuildingSchematicsLayout a) => a.ColumnNumber).ForEach(delegate (DbBuildingSchematicsLayout y)
                {
                    // Only staircase-type columns get an image path; every other column type gets
                    // an empty string.
                    bs.BuildingSchematicLayout.Add(new Column(y.ColumnNumber, y.ColumnType, y.ColumnName, y.ID, y.ColumnType == (int)LayoutCustomizationViewModel.FloorTypes.Staircase ? GetImageResource(GetStairImageBasedOnBrand()) : string.Empty));
                });
            }
            _buttonVisibility = _BuildingSchematics.Values.Any();
            if (BuildingId > 0)
            {
                // The selection becomes null when no loaded schematic has this ID.
                // OnBuildingSchematicChanged then sorts the list by description only if a
                // schematic was found.
                _BuildingSchematics.Value = _BuildingSchematics.Values.FirstOrDefault((BuildingSchematic x) => x.ID == BuildingId);
                RaisePropertyChanged("BuildingSchematics");
                OnBuildingSchematicChanged();
            }
        }

        /// <summary>
        /// Picks the staircase image file from the current brand properties: one brand value
        /// selects a separate file, and every other value gets the default.
        /// </summary>
        private string GetStairImageBasedOnBrand()
        {
            KeyBrandStructProp properties = Brand.Properties;
            if (properties.Brand.Equals(7u))
            {
                return "StaircaseHoneywellBrand.png";
            }

            return "Staircase.png";
        }

        /// <summary>
        /// Rebuilds the selection wrapper from the current values, or from the database when the
        /// list is empty and nothing has been deleted. That second condition means deleting the
        /// last schematic leaves the list empty instead of reloading saved rows. Optionally appends
        /// a new or copied schematic and selects it; otherwise selects by ID.
        /// </summary>
        private void UpdateBuildingSchematics(int selectedBuildingSchematicID = 0, bool addNewOne = false, bool copyFromSelected = false)
        {
            List<BuildingSchematic> bsList = new List<BuildingSchematic>();
            if (_BuildingSchematics != null && _BuildingSchematics.Values.Count > 0)
            {
                bsList = _BuildingSchematics.Values.ToList();
            }
            else
            if (DeletedBuildingSchematics.Count == 0)
            {
                bsList = BuildingSchematic.CreateListFrom(_dataStore.MatrixDb.BuildingDetailsGetList(), false);
            }

            // The new schematic gets ID 0, which Save later treats as an insert through
            // BuildingDetailsNew rather than an update.
            if (addNewOne)
            {
                selectedBuildingSchematicID = 0;
                int count = _BuildingSchematics.Values.Count;
                //Get unique name for new BuildingSchematic
                string uniqueName = BuildingSchematics.Values.Select(x => x.Description.Trim()).
                    GetUniqueName(20);
                var newBuilding = new BuildingSchematic(selectedBuildingSchematicID, 1, 0, uniqueName, BuildingSchematics.Values.Count() + 1, true);

                // The copied layout columns get ID 0, so Save inserts them as new layout rows
                // instead of overwriting the source schematic's rows. Floor, basement and rooftop
                // counts are copied as they are.
                if (copyFromSelected == true)
                {
                    newBuilding.BuildingSchematicLayout = new ObservableCollection<Column>();
                    foreach (Column item in BuildingSchematics.Value.BuildingSchematicLayout.ToList())
                    {
                        newBuilding.BuildingSchematicLayout.Add(new Column(item.ColumnNumber, item.ColumnType, item.ColumnDescription, 0, item.BackgroundImage));
                    }
                    newBuilding.BasementCount = BuildingSchematics.Value.BasementCount;
                    newBuilding.Description = uniqueName;
                    newBuilding.FloorCount = BuildingSchematics.Value.FloorCount;
                    newBuilding.RoofTopCount = BuildingSchematics.Value.RoofTopCount;
                    Floor[] array = new Floor[BuildingSchematics.Value.Floors.Count];
                    BuildingSchematics.Value.Floors.CopyTo(array, 0);
                    newBuilding.Floors = new ObservableCollection<Floor>(array);
                    newBuilding.Floors.ForEach(x => x.ID = 0);
                    newBuilding.IsNew = true;
                }

                bsList.Add(newBuilding);
                _BuildingSchematics = new SingleSelectionViewModel<BuildingSchematic>(newBuilding, bsList, OnBuildingSchematicChanged);
            }
            else
            {
                // Yields null when no schematic has this ID. For example, the default ID 0 selects
                // nothing among loaded schematics.
                var buildingschematic = bsList.FirstOrDefault(n => n.ID == selectedBuildingSchematicID);
                _BuildingSchematics = new SingleSelectionViewModel<BuildingSchematic>(buildingschematic, bsList, OnBuildingSchematicChanged);
            }

            // Every rebuild replaces the Floors collection of every schematic with a new one from
            // LoadFloors, which also receives the shared delete command and the pending floor
            // deletes.
            foreach (BuildingSchematic bs in _BuildingSchematics.Values)
            {
                bs.Floors = new ObservableCollection<Floor>(BuildingSchematic.LoadFloors(bs, _dataStore, _DeleteSelectedFloorCommand, DeletedFloors));
            }

            RaisePropertyChanged("BuildingSchematics");
            RaisePropertyChanged("HasBuildingSchematics");
        }

        /// <summary>
        /// Reloads the floors of the selected schematic, highest FloorLevel first, while showing
        /// the wait cursor. The finally block restores the previous cursor even if LoadFloors
        /// throws. It needs Application.Current.MainWindow to be set.
        /// </summary>
        private void UpdateFloors()
        {
            Cursor cursor = Application.Current.MainWindow.Cursor;
            try
            {
                if (BuildingSchematics.Value != null)
                {
                    Application.Current.MainWindow.Cursor = Cursors.Wait;
                    BuildingSchematics.Value.Floors = new ObservableCollection<Floor>(((IEnumerable<Floor>)BuildingSchematic.LoadFloors(BuildingSchematics.Value, _dataStore, _DeleteSelectedFloorCommand, DeletedFloors)).OrderByDescending((Floor x) => x.FloorLevel));
                    RaisePropertyChanged("BuildingSchematics");
                }
            }
            finally
            {
                Application.Current.MainWindow.Cursor = cursor;
            }
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);
        }

        /// <summary>
        /// Used as the selection callback of each SingleSelectionViewModel. It re-sorts Values by
        /// Description with the default string comparer, so "Tower B" and "Annex" become "Annex",
        /// "Tower B". Nothing is sorted while no schematic is selected.
        /// </summary>
        public void OnBuildingSchematicChanged()
        {
            if (BuildingSchematics?.Value != null)
            {
                BuildingSchematics.Values = BuildingSchematics.Values.OrderBy(x => x.Description).ToList();
            }
        }

        /// <summary>
        /// Does nothing when nothing is selected or the text is unchanged. Otherwise it writes the
        /// new label and flags the schematic as changed, so Save will write it.
        /// </summary>
        private void OnSchematicLabelChanged(string value)
        {
            if ((BuildingSchematics?.Value != null) && (!BuildingSchematics.Value.Description.Equals(value)))
            {
                ObservableCollection<BuildingSchematic> bsList = new ObservableCollection<BuildingSchematic>();
                int selectedBuildingSchematicID = BuildingSchematics.Value.ID;
                // The buildings themselves, which the label is written to.
                bsList = new ObservableCollection<BuildingSchematic>(BuildingSchematics.Values);

                // Saved schematics are found by ID. Unsaved ones all have ID 0, so a lookup by ID
                // would hit the first of them; they are found by their position in the list
                // instead.
                if (selectedBuildingSchematicID != 0)
                {
                    var buildingschematic = bsList.FirstOrDefault(n => n.ID == selectedBuildingSchematicID);
                    buildingschematic.Description = value;
                    buildingschematic.HasChanges = true; ;
                }
                else
                {
                    int index = bsList.IndexOf(BuildingSchematics.Value);
                    BuildingSchematic bs = bsList[index];
                    bs.Description = value;
                    bs.HasChanges = true;
                }

                RaisePropertyChanged("BuildingSchematics");
            }
        }

        /// <summary>
        /// Returns true to let the window close. Only when unsaved changes exist does it ask for
        /// confirmation, and answering no returns false.
        /// </summary>
        private bool Cancel(bool value)
        {
            if (HasChanges)
            {
                if (!DialogService.YesNo(MLStrings.CancelBuildingSchematics, "Configuration Tool".Translate(6132)))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns false only when validation fails, after Validate has already shown its message.
        /// In every other case it returns true, including when there was nothing to save. Database
        /// exceptions propagate to the caller.
        /// </summary>
        private bool Save(bool a)
        {
            try
            {
                if (HasChanges)
                {
                    // Validate returns true when it finds a problem.
                    if (Validate())
                        return false;
                    // Queued deletes run before any writes, and deleted schematics are sent first,
                    // then deleted floors.
                    foreach (BuildingSchematic bs in DeletedBuildingSchematics)
                    {
                        DbBuildingDetails bsDelete = new DbBuildingDetails()
                        {
                            BasementCount = bs.BasementCount,
                            FloorCount = bs.FloorCount,
                            Description = bs.Description,
                            ID = bs.ID
                        };
                        _dataStore.MatrixDb.BuildingDetailsDelete(ref bsDelete);
                    }

                    foreach (Floor flr in DeletedFloors)
                    {
                        DeleteFloorFromDb(flr);
                    }

                    foreach (BuildingSchematic bs in _BuildingSchematics.Values.Where(bs => bs.HasChanges || bs.IsNew))
                    {
                        DbBuildingDetails bsSaveUpdate = new DbBuildingDetails()
                        {
                            BasementCount = bs.BasementCount,
                            FloorCount = bs.FloorCount,
                            Description = bs.Description,
                            ID = bs.ID
                        };

                        Boolean success = false;
                        // A positive ID means an update; ID 0 means an insert. Later layout and
                        // floor rows use bsSaveUpdate.ID as their BuildingID, so for a new
                        // schematic that ID is whatever BuildingDetailsNew leaves in the ref
                        // record.
                        if (bs.ID > 0)
                        {
                            success = _dataStore.MatrixDb.WriteBuildingDetails(ref bsSaveUpdate);
                        }
                        else
                        {
                            success = _dataStore.MatrixDb.BuildingDetailsNew(ref bsSaveUpdate, (uint)bs.FloorCount, (uint)bs.BasementCount, bs.Description);
                            // A new schematic without a layout gets the four default columns
                            // before its columns are written.
                            if (bs.BuildingSchematicLayout == null)
                            {
                                AddDefaultlayout(bs);
                            }
                        }

                        // Columns are renumbered 1 to n in their current order, whatever
                        // ColumnNumber they held before. For example, three columns left after
                        // removing an old column 2 are written as 1, 2, 3.
                        int row = 0;
                        foreach (Column item in bs.BuildingSchematicLayout)
                        {
                            row++;
                            DbBuildingSchematicsLayout layout = new DbBuildingSchematicsLayout();
                            // Columns with ID 0, whether new or copied, are inserted; the others
                            // are updated by ID.
                            if (item.Id == 0)
                                _dataStore.MatrixDb.BuildingSchematicsLayoutNew(ref layout, bsSaveUpdate.ID, row, item.ColumnDescription, item.ColumnType);
                            else
                            {
                                layout.ID = item.Id;
                                layout.BuildingID = bsSaveUpdate.ID;
                                layout.ColumnNumber = row;
                                layout.ColumnName = item.ColumnDescription;
                                layout.ColumnType = item.ColumnType;
                                _dataStore.MatrixDb.BuildingSchematicsLayoutWrite(ref layout);
                            }
                            
                        }

                        // Columns removed in the layout editor are deleted by ID after the
                        // remaining columns have been written.
                        if (bs.DeletedColumns != null)
                        {
                            foreach (Column item in bs.DeletedColumns)
                            {
                                DbBuildingSchematicsLayout layout = new DbBuildingSchematicsLayout();
                                layout.ID = item.Id;
                                layout.BuildingID = bsSaveUpdate.ID;
                                layout.ColumnNumber = row;
                                layout.ColumnName = item.ColumnDescription;
                                layout.ColumnType = item.ColumnType;
                                _dataStore.MatrixDb.BuildingSchematicsLayoutDelete(ref layout);
                            }
                        }


                        // Floors are written only when the schematic write reports success. The
                        // schematic's flags are cleared first, so it is not flagged as changed
                        // afterwards.
                        if (success)
                        {
                            bs.IsNew = bs.HasChanges = false;
                            foreach (Floor flr in bs.Floors)
                            {
                                int floorNumber = -1;

                                // A rooftop floor is stored at level 9999 when the schematic has a
                                // rooftop. Every other floor, basements included, is stored at its
                                // FloorLevel; for example, a regular floor at FloorLevel 4 is
                                // stored as 4.
                                if (flr.FloorNumber.Equals("RT") && bs.RoofTopCount != 0)
                                {
                                    floorNumber = 9999;
                                }
                                else if (flr.FloorNumber.Equals("B"))
                                {
                                    floorNumber = flr.FloorLevel;
                                }
                                else
                                {
                                    floorNumber = flr.FloorLevel;
                                }

                                DbFloorMapping floorDbObject = new DbFloorMapping()
                                {
                                    ID = flr.ID,
                                    BuildingID = bsSaveUpdate.ID,
                                    Description = flr.FloorLabel,
                                    FloorLevel = floorNumber
                                };

                                // Floors without an ID are inserted under the schematic's database
                                // ID; the others are updated.
                                if (floorDbObject.ID == 0)
                                {
                                    success = _dataStore.MatrixDb.FloorMappingNew(ref floorDbObject, (uint)bsSaveUpdate.ID, (uint)floorNumber, flr.FloorLabel);
                                }
                                else
                                {
                                    success = _dataStore.MatrixDb.WriteFloorMapping(ref floorDbObject);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

            return true;
        }

        /// <summary>
        /// Returns true when the data is invalid and shows one message for the first rule that
        /// fails. The rules are checked in this order: any empty floor label; a schematic
        /// description that is duplicated (exact text) or empty; a schematic with zero floors and
        /// zero basements; floor labels repeated within one schematic. An empty list is always
        /// valid.
        /// </summary>
        private bool Validate()
        {
            bool validator = false;
            if (_BuildingSchematics.Values.Count > 0)
            {
                validator = _BuildingSchematics.Values.Any(
                        x => x.Floors.Any(
                            y => string.IsNullOrEmpty(y.FloorLabel)));

                // Because this check runs first, no null FloorLabel can reach the Trim call in the
                // last rule.
                if (validator)
                {
                    this.DialogService.OpenMessage(MLStrings.FloorLabelRequired);
                }
                else
                {
                    validator = _BuildingSchematics.Values.GroupBy(x => x.Description).Any(Grp => Grp.Count() > 1);

                    if (!validator)
                    {
                        validator = _BuildingSchematics.Values.Any(
                        x => string.IsNullOrEmpty(x.Description));
                    }

                    if (validator)
                    {
                        this.DialogService.OpenMessage(MLStrings.UniqueNameRequired);
                    }

                    if (!validator)
                    {
                        validator = _BuildingSchematics.Values.Any(x => x.FloorCount == 0 && x.BasementCount == 0);
                        if (validator)
                        {
                            this.DialogService.OpenMessage(MLStrings.FloorCountValidation);
                        }
                    }

                    if (!validator)
                    {
                        foreach (BuildingSchematic item in _BuildingSchematics.Values)
                        {
                            // Labels are compared trimmed and lower-cased, so "Lobby " and "lobby"
                            // count as a duplicate. The message names the first schematic with a
                            // clash.
                            validator = item.Floors.GroupBy(x => x.FloorLabel.Trim().ToLower()).Any(Grp => Grp.Count() > 1);
                            if (validator)
                            {
                                this.DialogService.OpenMessage(MLStrings.UniqueFloorLabelRequired.Replace("%BuildingName", item.Description));
                                break;
                            }
                        }
                    }
                }

            }
            return validator;

        }

        /// <summary>
        /// Checks whether lowering a count would drop floors that still have smoke control devices.
        /// Rooftop, basement and regular floors are checked in that order. In each group, the
        /// floors beyond the schematic's current count are taken, and devices with FloorID 0 are
        /// ignored. On the first hit it restores the count text to the group's real size, shows a
        /// message and returns true.
        /// </summary>
        internal bool FloorContainsDevices(int floorNumber)
        {
            bool hasFloorContainsDevices = false;
            int newFloorNumber = 0;
            if (BuildingSchematics.Value != null)
            {
                var existingfloors = BuildingSchematics.Value.Floors.Where(b => b.FloorNumber != "B" && b.FloorNumber != "RT").ToList();
                var basementFloors = BuildingSchematics.Value.Floors.Where(b => b.FloorNumber == "B").ToList();
                // Rooftop floors beyond RoofTopCount are dropped here, before the size comparison
                // below.
                var roofTop = BuildingSchematics.Value.Floors.Where(b => b.FloorNumber == "RT").Skip(BuildingSchematics.Value.RoofTopCount).ToList();

                if (roofTop.Count > floorNumber)
                {
                    newFloorNumber = roofTop.Count;
                    hasFloorContainsDevices = _dataStore.MatrixDb.SmokeControlDeviceGetList().Any(x => x.FloorID != 0 ? x.FloorID.In(roofTop.Select(y => y.ID).ToArray()) : false);
                    if (hasFloorContainsDevices)
                    {
                        BuildingSchematics.Value.RoofTopCountStr = newFloorNumber.ToString();
                        this.DialogService.OpenMessage(MLStrings.FloorContainsDevices);
                        return hasFloorContainsDevices;
                    }
                }

                if (basementFloors.Count > floorNumber)
                {
                    newFloorNumber = basementFloors.Count;
                    // Basements are sorted by descending FloorLevel, so the highest BasementCount
                    // levels are kept and only the ones after them are checked for devices.
                    basementFloors = basementFloors.OrderByDescending(x => x.FloorLevel).Skip(BuildingSchematics.Value.BasementCount).ToList();
                    hasFloorContainsDevices = false;
                    if (basementFloors != null)
                    {
                        hasFloorContainsDevices = _dataStore.MatrixDb.SmokeControlDeviceGetList().Any(x => x.FloorID != 0 ? x.FloorID.In(basementFloors.Select(y => y.ID).ToArray()) : false);
                        if (hasFloorContainsDevices)
                        {
                            BuildingSchematics.Value.BasementCountStr = newFloorNumber.ToString();
                            this.DialogService.OpenMessage(MLStrings.FloorContainsDevices);
                            return hasFloorContainsDevices;
                        }
                    }
                }

                if (existingfloors.Count > floorNumber)
                {
                    newFloorNumber = existingfloors.Count;
                    // Example: with five regular floors and FloorCount lowered to 3, the floors
                    // are sorted by ascending level and the two highest are checked. If either has
                    // a device, FloorCountStr is set back to "5".
                    existingfloors = existingfloors.OrderBy(x => x.FloorLevel).Skip(BuildingSchematics.Value.FloorCount).ToList();
                    hasFloorContainsDevices = false;
                    if (existingfloors != null)
                    {
                        hasFloorContainsDevices = _dataStore.MatrixDb.SmokeControlDeviceGetList().Any(x => x.FloorID != 0 ? x.FloorID.In(existingfloors.Select(y => y.ID).ToArray()) : false);
                        if (hasFloorContainsDevices)
                        {
                            BuildingSchematics.Value.FloorCountStr = newFloorNumber.ToString();
                            this.DialogService.OpenMessage(MLStrings.FloorContainsDevices);
                            return hasFloorContainsDevices;
                        }
                    }
                }
            }
            return hasFloorContainsDevices;
        }

        /// <summary>
        /// Marks the selected schematic as changed and rebuilds its floor list from LoadFloors.
        /// </summary>
        private void AddFloorToTop()
        {
            if (BuildingSchematics.Value != null)
            {
                int roofTopFloorNumber = BuildingSchematics.Value.FloorCount;
                if (roofTopFloorNumber < 1 || roofTopFloorNumber > 0)
                {
                    BuildingSchematics.Value.HasChanges = true;
                }
                UpdateFloors();
                RaisePropertyChanged("BuildingSchematics");
            }
        }

        /// <summary>
        /// For a saved schematic, queues for deletion every loaded floor whose FloorNumber is an
        /// integer above FloorCount - 1. For example, with FloorCount 10, floor "10" is queued.
        /// Basement "B" and rooftop "RT" floors fail the integer parse and are never queued.
        /// </summary>
        private void RemoveTopFloor()
        {
            if (BuildingSchematics.Value != null)
            {
                BuildingSchematics.Value.HasChanges = true;
                int topFloorNumber = BuildingSchematics.Value.FloorCount - 1;
                if (BuildingSchematics.Value.ID != 0)
                {
                    foreach (Floor item in new List<Floor>(BuildingSchematic.LoadFloors(BuildingSchematics.Value, _dataStore, _DeleteSelectedFloorCommand, DeletedFloors)))
                    {
                        int result;
                        if (int.TryParse(item.FloorNumber, out result) && int.Parse(item.FloorNumber) > topFloorNumber)
                        {
                            DeletedFloors.Add(item);
                        }
                    }
                }
                UpdateFloors();
                RaisePropertyChanged("BuildingSchematics");
            }
        }

        /// <summary>
        /// After confirmation, removes the floor whose FloorLevel matches SelectedFloor. A saved
        /// floor that still has a device is refused with a message; otherwise the saved floor is
        /// queued for deletion. It then adjusts the count for the floor's kind, renumbers the
        /// neighbouring floors and reloads the list.
        /// </summary>
        private void DeleteSelectedFloor()
        {
            if (BuildingSchematics.Value != null && SelectedFloor != null)
            {
                if (DialogService.YesNo(MLStrings.DeleteSmokeoperation.Translate(5172, SelectedFloor.FloorLabel.ToString()), "Configuration Tool".Translate(6132)))
                {
                    Floor floor = BuildingSchematics.Value.Floors.FirstOrDefault(b => b.FloorLevel == this.SelectedFloor.FloorLevel);
                    if (floor.ID > 0 && floor.BuildingID > 0)
                    {
                        if (_dataStore.MatrixDb.SmokeControlDeviceGetList().Any(x => x.FloorID.In(floor.ID)))
                        {
                            this.DialogService.OpenMessage(MLStrings.FloorContainsDevices);
                            return;
                        }
                        DeletedFloors.Add(floor);
                    }

                    // Basements below the removed one move up by one; for example, deleting level
                    // -2 turns a basement at -3 into -2.
                    if (SelectedFloor.FloorNumber.Equals("B"))
                    {
                        BuildingSchematics.Value.BasementCount -= 1;
                        foreach (Floor item in BuildingSchematics.Value.Floors.Where(x => x.FloorNumber.Equals("B") && x.FloorLevel < SelectedFloor.FloorLevel))
                        {
                            item.FloorLevel += 1;
                        }
                    }
                    else if (SelectedFloor.FloorNumber.Equals("RT"))
                    {
                        // Removing the rooftop clears the rooftop count entirely, without
                        // decrementing it.
                        BuildingSchematics.Value.RoofTopCount = 0;
                    }
                    else
                    {
                        // Regular floors above the removed one move down by one. For example, with
                        // levels 1 to 5, deleting level 3 turns 4 and 5 into 3 and 4, and
                        // FloorCount goes from 5 to 4.
                        BuildingSchematics.Value.FloorCount -= 1;
                        foreach (Floor item in BuildingSchematics.Value.Floors.Where(x => x.FloorNumber != "B" && x.FloorNumber != "RT" && x.FloorLevel > SelectedFloor.FloorLevel))
                        {
                            item.FloorLevel -= 1;
                        }
                    }

                    BuildingSchematics.Value.Floors.Remove(floor);
                    UpdateFloors();
                    RaisePropertyChanged("BuildingSchematics");
                }
            }
        }

        /// <summary>
        /// Builds a path under Resources\Images in the current assembly directory.
        /// </summary>
        public string GetImageResource(string fileName)
        {
            return FileSystem.CombinePaths(_fileSystem.Pc.CurrentAssemblyDirectory, string.Format("Resources\\Images\\{0}", fileName));
        }

        /// <summary>
        /// Adds nothing while the current data fails validation. Otherwise it appends a new
        /// schematic with the default layout, marks it as changed and offers to open the layout
        /// window for it.
        /// </summary>
        private void AddBuildingSchematic()
        {
            ButtonVisibility = true;
            if (!Validate())
            {
                UpdateBuildingSchematics(0, true);
                _BuildingSchematics.Value.HasChanges = true;
                AddDefaultlayout(_BuildingSchematics.Value);
                DialogCommand dialog = new DialogCommand(new DialogLauncher(DialogService), () => { return CreateBuildingLayoutCustomizationWindow(); });
                var result = DialogService.YesNo(MLStrings.CustomizeBuildingLayout, MLStrings.CustomizeBuilding);
                if (result)
                {
                    dialog.Execute(_BuildingSchematics.Value);
                }
            }
        }

        /// <summary>
        /// Replaces any existing layout with four columns in a fixed order; only the staircase
        /// column carries an image.
        /// </summary>
        private void AddDefaultlayout(BuildingSchematic schematic)
        {
            schematic.BuildingSchematicLayout = new ObservableCollection<Column>();
            Column column1 = new Column(1, 1, "Staircase", 0, GetImageResource(GetStairImageBasedOnBrand()));
            schematic.BuildingSchematicLayout.Add(column1);

            Column column2 = new Column(2, 3, "Floor Area-Fans");
            schematic.BuildingSchematicLayout.Add(column2);

            Column column3 = new Column(3, 5, "Floor Labels");
            schematic.BuildingSchematicLayout.Add(column3);

            Column column4 = new Column(4, 4, "Floor Area-Dampers");
            schematic.BuildingSchematicLayout.Add(column4);
        }

        /// <summary>
        /// Called through the dialog factory each time the dialog runs, so the window is bound to
        /// whatever schematic is selected at that moment.
        /// </summary>
        private Window CreateBuildingLayoutCustomizationWindow()
        {
            return new Views.LayoutCustomization(new LayoutCustomizationViewModel(_fileSystem, _dataStore, _BuildingSchematics.Value, this.DialogService));
        }

        /// <summary>
        /// Needs a selected schematic and valid data. The copy is appended, selected and marked as
        /// changed.
        /// </summary>
        private void CopyBuildingSchematic()
        {
            if (BuildingSchematics.Value == null)
                return;

            if (!Validate())
            {
                UpdateBuildingSchematics(0, true, true);
                _BuildingSchematics.Value.HasChanges = true;
            }
        }

        /// <summary>
        /// After confirmation, removes the selected schematic. A saved schematic with devices on
        /// any of its floors is refused. Otherwise the selection moves to the schematic whose Index
        /// is one lower, saved schematics are queued for deletion with their saved floors, and the
        /// list is rebuilt.
        /// </summary>
        private void DeleteBuildingSchematic()
        {
            if (BuildingSchematics.Value == null)
                return;
            if (this.DialogService.YesNo(MLStrings.DeleteSmokeoperation.Translate(5172, BuildingSchematics.Value.Description.ToString()), "Configuration Tool".Translate(6132)))
            {
                if (_BuildingSchematics.Value.ID > 0)
                {
                    if (_dataStore.MatrixDb.SmokeControlDeviceGetList().Any(x => x.FloorID.In(BuildingSchematics.Value.Floors.Select(y => y.ID).ToArray())))
                    {
                        this.DialogService.OpenMessage(MLStrings.BuildingSchematicContainsDevices);
                        return;
                    }
                }

                List<BuildingSchematic> list = _BuildingSchematics.Values.ToList();
                BuildingSchematic deletedBuildingSchematic = _BuildingSchematics.Value;
                list.Remove(_BuildingSchematics.Value);
                // Searched in the old list, which still holds the deleted entry. For example,
                // deleting Index 3 selects Index 2, while deleting Index 1 finds nothing and
                // leaves no selection.
                BuildingSchematic nextBuildingSchematic = _BuildingSchematics.Values.FirstOrDefault((BuildingSchematic x) => x.Index == _BuildingSchematics.Value.Index - 1);
                _BuildingSchematics = new SingleSelectionViewModel<BuildingSchematic>(nextBuildingSchematic ?? null, list, OnBuildingSchematicChanged);

                // Both sides of this condition require a positive ID, so only schematics already
                // stored in the database are queued. Unsaved ones are simply dropped from the
                // list.
                if ((BuildingSchematics != null && BuildingSchematics.Value != null && deletedBuildingSchematic.ID > 0) || (deletedBuildingSchematic != null && deletedBuildingSchematic.ID > 0))
                {
                    DeletedBuildingSchematics.Add(deletedBuildingSchematic);
                    foreach (Floor flr in deletedBuildingSchematic.Floors)
                    {
                        if (flr.ID > 0 && flr.BuildingID > 0)
                        {
                            DeletedFloors.Add(flr);
                        }
                    }

                    if (BuildingSchematics != null && BuildingSchematics.Value != null)
                    {
                        UpdateBuildingSchematics(BuildingSchematics.Value.ID);
                    }
                    else
                    {
                        UpdateBuildingSchematics(nextBuildingSchematic == null ? 0 : nextBuildingSchematic.ID);
                    }
                }
                else
                {
                    UpdateBuildingSchematics(nextBuildingSchematic == null ? 0 : nextBuildingSchematic.ID);
                }

                // Reassigned by reference after the rebuild, because the rebuild selects by ID and
                // every unsaved schematic shares ID 0.
                if (nextBuildingSchematic != null) _BuildingSchematics.Value = nextBuildingSchematic;

                if (BuildingSchematics.Values.Count() == 0)
                {
                    ButtonVisibility = false;
                }
            }
        }

        /// <summary>
        /// Opens the layout window for the current selection.
        /// </summary>
        private void EditLayout()
        {
            DialogCommand dialog = new DialogCommand(new DialogLauncher(DialogService), () => { return CreateBuildingLayoutCustomizationWindow(); });
            dialog.Execute(_BuildingSchematics.Value);
        }

        /// <summary>
        /// Builds a floor record and deletes it from the database. A reserved rooftop floor is sent
        /// with level 9999, a reserved basement with 0, and any other floor with its FloorLevel.
        /// The result is returned, but Save does not check it.
        /// </summary>
        private bool DeleteFloorFromDb(Floor flr)
        {
            int floorNumber = -1;

            if (flr.IsReserved && flr.FloorNumber.Equals("RT"))
            {
                floorNumber = 9999;
            }
            else if (flr.IsReserved && flr.FloorNumber.Equals("B"))
            {
                floorNumber = 0;
            }
            else
            {
                floorNumber = flr.FloorLevel;
            }

            DbFloorMapping floorDbObject = new DbFloorMapping()
            {
                ID = flr.ID,
                BuildingID = flr.BuildingID,
                Description = flr.FloorLabel,
                FloorLevel = floorNumber
            };

            return _dataStore.MatrixDb.FloorMappingDelete(ref floorDbObject);

        }
    }
}
