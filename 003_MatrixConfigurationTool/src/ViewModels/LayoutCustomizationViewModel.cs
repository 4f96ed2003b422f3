using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using Matrix.Common;
using Matrix.Common.Db;
using Prism.Mvvm;

namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    /// View Model for the Building_Layout Window
    /// </summary>
    sealed class LayoutCustomizationViewModel : BindableBase
    {
        /// <summary>
        /// Types of the columns in the Building Layout
        /// </summary>
        public enum FloorTypes
        {
            /// <summary>
            /// Ids start at 1 and run in this order, so Staircase=1, Inside_Floor=2, Fan=3,
            /// Damper=4, Floor_Labels=5, Shaft=6; they are compared with FloorAreas.Id from the
            /// database and stored in Column.ColumnType, so renumbering breaks both.
            /// </summary>
            Staircase = 1,
            Inside_Floor,
            Fan,
            Damper,
            Floor_Labels,
            Shaft
        }

        #region Private Properties

        /// <summary>
        /// Matrix File System object for getting image path
        /// </summary>
        IMatrixFileSystem MatrixFileSystem { get; set; }

        /// <summary>
        /// DataStore object for fetching Column Types from database
        /// </summary>
        public IDataStore DataStore { get; set; }

        /// <summary>
        /// View Model for opening Column insert window under information area
        /// </summary>
        LayoutOptionsViewModel LayoutOptionsViewModel { get; set; }

        /// <summary>
        /// List of columns in Building Layout
        /// </summary>
        List<Column> PreviousColumns { get; set; }

        /// <summary>
        /// Currently selected column type
        /// </summary>
        Matrix.Common.Db.FloorAreas _SelectedType = null;

        /// <summary>
        /// Columns of the Building Layout
        /// </summary>
        ObservableCollection<Column> _Columns = null;

        /// <summary>
        /// Currently selected column in the Building Layout Grid
        /// </summary>
        public Column _SelectedColumn = null;

        #endregion

        #region Constructor
        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="matrixFileSystem">Instance of <see cref="IMatrixFileSystem"/> used to get resource images from the file system</param>
        /// <param name="dataStore"> Instance of <see cref="IDataStore"/> reads database</param>
        /// <param name="schematic">Instance of <see cref="BuildingSchematic"/> </param>
        /// <param name="dialogService">Instance of <see cref="IDialogService"/></param>
        public LayoutCustomizationViewModel(IMatrixFileSystem matrixFileSystem, IDataStore dataStore, BuildingSchematic schematic, IDialogService dialogService)
        {
            MatrixFileSystem = matrixFileSystem;
            DataStore = dataStore;
            Schematic = schematic;
            DialogService = dialogService;
            LeftImage = Common.Brand.Properties.Brand.Equals((uint)Brands.Siemens) ? GetImageResource(@"left.png") : GetImageResource(@"honeywellbrand_left.png");
            RightImage = Common.Brand.Properties.Brand.Equals((uint)Brands.Siemens) ? GetImageResource(@"right.png") : GetImageResource(@"honeywellbrand_right.png");
            DeleteImage = Common.Brand.Properties.Brand.Equals((uint)Brands.Siemens) ? GetImageResource(@"delete.png") : GetImageResource(@"honeywellbrand_delete.png");
            InsertImage = Common.Brand.Properties.Brand.Equals((uint)Brands.Siemens) ? GetImageResource(@"insert.png") : GetImageResource(@"honeywellbrand_insert.png");
            ColumnSelectionChangeCommand = new DelegateCommand(ColumnSelectionChange);
            DeleteCommand = new DelegateCommand(Delete);
            TypeChangeCommand = new DelegateCommand(TypeChange);
            LeftMoveCommand = new DelegateCommand(LeftMove);
            RightMoveCommand = new DelegateCommand(RightMove);
            InsertColumnCommand = new DelegateCommand(Insert);
            CancelCommand = new DelegateCancelCommand(Cancel);
            SaveCommand = new DelegateCancelCommand(Save);
            Columns = new ObservableCollection<Column>();
            ColumnTypes = new ObservableCollection<Matrix.Common.Db.FloorAreas>();
            // Columns is the schematic's own collection, not a copy, so every insert, delete and
            // move edits Schematic.BuildingSchematicLayout directly and Save reads that same list.
            Columns = Schematic.BuildingSchematicLayout;
            PreviousColumns = new List<Column>();
            // Snapshot taken before any edit so Cancel can restore the layout; each column is
            // rebuilt from its fields, so later edits to the live columns do not reach it.
            PreviousColumns = Schematic.BuildingSchematicLayout.Select(column => new Column(column.ColumnNumber, column.ColumnType, column.ColumnDescription, column.Id, column.BackgroundImage)).ToList();
            // Floor labels are left out of the type list, so the user can never choose that type
            // for a column.
            DataStore.MstStatDb.GetFloorAreas().Where(y => y.Id != (int)FloorTypes.Floor_Labels).ForEach(x => this.ColumnTypes.Add(x));
            this.SelectedType = this.ColumnTypes.FirstOrDefault();

            // An ID of zero means the schematic is new; only an existing one counts as edit mode
            // and gets the stricter type-change rules.
            IsEditMode = (schematic.ID == 0 ? false : true);
            LayoutOptionsViewModel = new LayoutOptionsViewModel(this.DataStore);
            // Starts each session with an empty list; Delete fills it only with columns that
            // already have a database Id.
            schematic.DeletedColumns = new List<Column>();
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Method to set the value of Property <see cref="IsEditMode"/>
        /// </summary>
        public bool IsEditMode { get; set; }

        /// <summary>
        /// Method to return instance of  <see cref="IDialogService"/> object
        /// </summary>
        IDialogService DialogService { get; }

        /// <summary>
        /// Method to return Column Types from DataBase
        /// </summary>
        public ObservableCollection<Matrix.Common.Db.FloorAreas> ColumnTypes { get; set; }

        /// <summary>
        /// Method to return instance of <see cref="BuildingSchematic"/>
        /// </summary>
        public BuildingSchematic Schematic { get; }

        /// <summary>
        /// Type Column
        /// </summary>
        public Matrix.Common.Db.FloorAreas SelectedType
        {
            get { return _SelectedType; }
            set
            {
                this.SetProperty(ref _SelectedType, value);
            }
        }
       
        /// <summary>
        /// Command to change the column selection in the building Layout Grid
        /// </summary>
        public ICommand ColumnSelectionChangeCommand { get; set; }

        /// <summary>
        /// Command to change the Column Type
        /// </summary>
        public ICommand TypeChangeCommand { get; set; }

        /// <summary>
        /// Property to Delete the Column from the Layout Grid 
        /// </summary>
        public ICommand DeleteCommand { get; set; }

        /// <summary>
        /// Property to Move a Column to the left position in the building Layout Grid
        /// </summary>
        public ICommand LeftMoveCommand { get; set; }

        /// <summary>
        /// Property to Move a Column to the right position in the building Layout Grid
        /// </summary>
        public ICommand RightMoveCommand { get; set; }

        /// <summary>
        ///  Property to Insert a new Column in the building Layout Grid
        /// </summary>
        public ICommand InsertColumnCommand { get; set; }

        /// <summary>
        /// Method to close Column Insertion Window
        /// </summary>
        public ICancelCommand CancelCommand { get; set; }

        /// <summary>
        /// Property to retrieve existing Columns in the Layout Grid, Column can be Inserted/Deleteed/Modified and saved using Save command
        /// </summary>
        public ICancelCommand SaveCommand { get; set; }

        /// <summary>
        /// Method to retrieve and store Column Type
        /// </summary>
        public string ColumnType { get; set; }

        /// <summary>
        /// Method to get "Left Move" functionality icon.
        /// </summary>
        /// <returns> Left Move image from resource.</returns>
        public string LeftImage { get; set; }

        /// <summary>
        /// Method to get "Right Move" functionality icon.
        /// </summary>
        /// <returns> Right Move image from resource.</returns>
        public string RightImage { get; set; }

        /// <summary>
        ///  Method to get "Delete" functionality icon.
        /// </summary>
        /// <returns> Delete image from resource.</returns>
        public string DeleteImage { get; set; }

        /// <summary>
        /// Method to get "Insert" functionality icon.
        /// </summary>
        /// <returns> Insert image from resource.</returns>
        public string InsertImage { get; set; }

        /// <summary>
        /// Property to store and retrieve a List of Columns
        /// </summary>
        public ObservableCollection<Column> Columns
        {
            get { return _Columns; }
            set
            {
                this.SetProperty(ref _Columns, value);
            }
        }

        /// <summary>
        /// Method to create a column in Building Layout grid
        /// </summary>
        /// <param name="columnTypeId">Parameter to specify column type </param>
        /// <returns></returns>
        public Column CreateColumn(int columnTypeId)
        {
            Column column = new Column();
            if (columnTypeId == (int)FloorTypes.Staircase)
            {
                column.ColumnType = (int)FloorTypes.Staircase;
                column.BackgroundImage = Common.Brand.Properties.Brand.Equals((uint)Brands.Siemens) ? GetImageResource(@"Staircase.png") : GetImageResource(@"StaircaseHoneywellBrand.png");
                column.ColumnLabel = "";
                // GetUniqueName is given the trimmed descriptions of all current columns so the
                // new header does not repeat one, which Save would reject as a duplicate.
                column.ColumnDescription = Columns.Select(x => x.ColumnDescription.Trim()).GetUniqueName(40, "Staircase");
                column.BorderBrush = "White";

            }
            else if (columnTypeId == (int)FloorTypes.Inside_Floor)
            {
                column.ColumnType = (int)FloorTypes.Inside_Floor;
                column.BackgroundImage = "";
                column.ColumnLabel = "";
                column.ColumnDescription = Columns.Select(x => x.ColumnDescription.Trim()).GetUniqueName(40, "Floor Area");
                column.BorderBrush = "White";
            }
            else if (columnTypeId == (int)FloorTypes.Fan)
            {
                column.ColumnType = (int)FloorTypes.Fan;
                column.BackgroundImage = "";
                column.ColumnLabel = "";
                column.ColumnDescription = Columns.Select(x => x.ColumnDescription.Trim()).GetUniqueName(40, "Floor Area-Fans");
                column.BorderBrush = "White";

            }
            else if (columnTypeId == (int)FloorTypes.Damper)
            {
                column.ColumnType = (int)FloorTypes.Damper;
                column.BackgroundImage = "";
                column.ColumnLabel = "";
                column.ColumnDescription = Columns.Select(x => x.ColumnDescription.Trim()).GetUniqueName(40, "Floor Area-Dampers");
                column.BorderBrush = "White";
            }
            else if (columnTypeId == (int)FloorTypes.Floor_Labels)
            {
                column.ColumnType = (int)FloorTypes.Floor_Labels;
                column.BackgroundImage = "";
                column.ColumnLabel = "Label";
                column.ColumnDescription = Columns.Select(x => x.ColumnDescription.Trim()).GetUniqueName(40, "Floor Labels");
                column.BorderBrush = "White";
            }
            else if (columnTypeId == (int)FloorTypes.Shaft)
            {
                column.ColumnType = (int)FloorTypes.Shaft;
                column.BackgroundImage = "";
                column.ColumnLabel = "";
                column.ColumnDescription = Columns.Select(x => x.ColumnDescription.Trim()).GetUniqueName(40, "Shaft");
                // Shaft is the only type drawn with a transparent border, matching the Column
                // constructor.
                column.BorderBrush = "Transparent";
            }

            // An id outside 1 to 6 falls through every branch and returns a bare column with no
            // type and a null description.
            return column;
        }
        /// <summary>
        /// Method to return Instance of File
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        #endregion

        #region Private Methods
        public string GetImageResource(string fileName)
        {
            return MatrixFileSystem.Pc.CurrentAssemblyDirectory.CombinePaths(string.Format(@"Resources\Images\{0}", fileName));
        }

        /// <summary>
        /// Method to return Instance of <see cref="SelectedColumn"/>
        /// </summary>
        public Column SelectedColumn
        {
            get { return _SelectedColumn; }

            set
            {
                this.SetProperty(ref _SelectedColumn, value);
            }
        }

        /// <summary>
        /// Method to change the selection of a column type
        /// </summary>
        private void ColumnSelectionChange()
        {
            // Floor label columns have no entry in ColumnTypes, so the type picker is left alone
            // when one is selected.
            if (SelectedColumn != null && SelectedColumn.ColumnType != (int)FloorTypes.Floor_Labels)
            {
                // FirstOrDefault yields null if the column's type is not in the list.
                this.SelectedType = this.ColumnTypes.Where(x => x.Id == SelectedColumn.ColumnType).FirstOrDefault();
            }
        }

        /// <summary>
        /// Method to delete a column in Building Layout Grid
        /// </summary>
        private void Delete()
        {
            bool isColumnDeleted = false;
            // The grid must keep at least three columns, so a delete from three or fewer is
            // refused before anything else is checked.
            if (Columns.Count <= 3)
            {
                DialogService.OpenMessage(MLStrings.MinimumThreeCoulumnRequired, "");
                return;
            }
            if (Columns.Count > 0 && SelectedColumn != null)
            {

                // At least one floor label column must stay; deleting the last one is refused.
                if (SelectedColumn.ColumnType == (int)FloorTypes.Floor_Labels && Columns.Where(x => x.ColumnType == SelectedColumn.ColumnType).Count() == 1)
                {
                    this.DialogService.OpenMessage(MLStrings.FloorLabelCannotRemove, "");
                }
                else if (SelectedColumn.Id > 0 && DataStore.MatrixDb.SmokeControlDeviceGetList().Any(x => x.FloorAreaID == SelectedColumn.Id))// is old column , check if device present in it
                {
                    DialogService.OpenMessage(MLStrings.ColumnContainDevice, "");
                }
                else if (SelectedColumn.Id == 0 || !DataStore.MatrixDb.SmokeControlDeviceGetList().Any(x => x.FloorAreaID == SelectedColumn.Id))// is new column or has no device
                {
                    isColumnDeleted = true;
                }

                if (isColumnDeleted && Columns.Contains(SelectedColumn))
                {
                    // Only stored columns are recorded for removal; new ones with Id 0 have
                    // nothing to remove and just leave the collection.
                    if (SelectedColumn.Id > 0)
                    {
                        Schematic.DeletedColumns.Add(SelectedColumn);
                    }
                    Columns.Remove(SelectedColumn);
                }
            }
        }

        /// <summary>
        /// Method to create "Insert a column" option window
        /// </summary>
        /// <returns>Instance of LayoutOptions</returns>
        private Window CreateLayoutOptionWindow()
        {
            return new LayoutOptions(LayoutOptionsViewModel);
        }

        /// <summary>
        /// Method to insert a new Column which is empty in Building Layout Grid
        /// </summary>
        private void Insert()
        {
            // Insert is allowed only with a column selected and at most four columns, so the grid
            // never grows beyond five.
            if (SelectedColumn != null && Columns.Count <= 4)
            {
                DialogLauncher dialogLauncher = new DialogLauncher(DialogService);
                LayoutOptionsViewModel = new LayoutOptionsViewModel(this.DataStore);
                var dialogCommand = new DialogCommand(dialogLauncher, CreateLayoutOptionWindow);
                // Runs the options dialog to completion; its Cancel sets both selections to null,
                // which skips the insert below.
                dialogCommand.Execute(LayoutOptionsViewModel);
                if (LayoutOptionsViewModel.SelectedType != null && LayoutOptionsViewModel.SelectedPosition != null)
                {
                    if (LayoutOptionsViewModel.SelectedType.Id == (int)FloorTypes.Floor_Labels)
                    {
                        DialogService.OpenMessage(MLStrings.FloorLabelCannotAdd, "");
                    }
                    else
                    {
                        int index = Columns.IndexOf(SelectedColumn);
                        // Position 2 is Right, so the new column goes after the selected one;
                        // otherwise it takes the selected column's index and pushes it right.
                        if (LayoutOptionsViewModel.SelectedPosition.Id == 2)
                        {
                            index = index + 1;
                        }
                        Columns.Insert(index, CreateColumn(LayoutOptionsViewModel.SelectedType.Id));

                    }
                }
            }
            else if (Columns.Count == 5)
            {

                DialogService.OpenMessage(MLStrings.MaximumFiveColumnsAllowed, "");
            }
            else if (SelectedColumn == null)
            {
                DialogService.OpenMessage(MLStrings.PleaseSelectColumn, "");
            }
        }

        /// <summary>
        /// Method to Modify the type of a column in Building Layout Grid
        /// </summary>
        private void TypeChange()
        {

            // Floor label columns can never change type, and choosing the column's current type
            // does nothing.
            if (this.SelectedColumn != null && SelectedColumn.ColumnType > 0 && this.SelectedType.Id != SelectedColumn.ColumnType &&
                SelectedColumn.ColumnType != (int)FloorTypes.Floor_Labels)
            {
                // Same instance as SelectedColumn, found again in Columns.
                var selectedColumn = Columns.Where(x => x == SelectedColumn).FirstOrDefault();
                // In edit mode a staircase or shaft may not become a fan or damper column, and fan
                // and damper may not swap; a new schematic has no such limits.
                if (this.IsEditMode && this.SelectedColumn.ColumnType == (int)FloorTypes.Staircase &&
                    (this.SelectedType.Id == (int)FloorTypes.Fan || this.SelectedType.Id == (int)FloorTypes.Damper))
                {
                    if (this.SelectedType.Id == (int)FloorTypes.Fan)
                    {
                        DialogService.OpenMessage(MLStrings.CannotEditStaicaseToFan, "");
                    }
                    else
                    {
                        DialogService.OpenMessage(MLStrings.CannotEditStaicaseToDamper, "");
                    }
                    return;
                }

                if (this.IsEditMode && this.SelectedColumn.ColumnType == (int)FloorTypes.Shaft &&
                    (this.SelectedType.Id == (int)FloorTypes.Fan || this.SelectedType.Id == (int)FloorTypes.Damper))
                {
                    if (this.SelectedType.Id == (int)FloorTypes.Fan)
                    {
                        DialogService.OpenMessage(MLStrings.CannotEditShaftToFan, "");
                    }
                    else
                    {
                        DialogService.OpenMessage(MLStrings.CannotEditShaftToDamper, "");
                    }
                    return;
                }

                if (this.IsEditMode && this.SelectedColumn.ColumnType == (int)FloorTypes.Fan &&
                this.SelectedType.Id == (int)FloorTypes.Damper)
                {
                    this.DialogService.OpenMessage(MLStrings.CannotEditFanToDamper, "");
                    return;
                }

                if (this.IsEditMode && this.SelectedColumn.ColumnType == (int)FloorTypes.Damper &&
                                    this.SelectedType.Id == (int)FloorTypes.Fan)
                {
                    DialogService.OpenMessage(MLStrings.CannotEditDamperToFan, "");
                    return;
                }

                if (this.SelectedType.Id == (int)FloorTypes.Staircase)
                {
                    selectedColumn.ColumnType = (int)FloorTypes.Staircase;
                    selectedColumn.BackgroundImage = Common.Brand.Properties.Brand.Equals((uint)Brands.Siemens) ? GetImageResource(@"Staircase.png") : GetImageResource(@"StaircaseHoneywellBrand.png");
                    selectedColumn.ColumnLabel = "";
                    // The column's own old description is still in the list, so the new name is
                    // chosen to differ from it as well.
                    selectedColumn.ColumnDescription = Columns.Select(x => x.ColumnDescription.Trim()).GetUniqueName(40, "Staircase");
                    selectedColumn.BorderBrush = "White";
                    return;
                }
                else if (this.SelectedType.Id == (int)FloorTypes.Inside_Floor)
                {
                    selectedColumn.ColumnType = (int)FloorTypes.Inside_Floor;
                    selectedColumn.BackgroundImage = "";
                    selectedColumn.ColumnLabel = "";
                    selectedColumn.ColumnDescription = Columns.Select(x => x.ColumnDescription.Trim()).GetUniqueName(40, "Floor Area");
                    selectedColumn.BorderBrush = "White";
                    return;
                }
                else if (this.SelectedType.Id == (int)FloorTypes.Fan)
                {
                    selectedColumn.ColumnType = (int)FloorTypes.Fan;
                    selectedColumn.BackgroundImage = "";
                    selectedColumn.ColumnLabel = "";
                    selectedColumn.ColumnDescription = Columns.Select(x => x.ColumnDescription.Trim()).GetUniqueName(40, "Floor Area-Fans");
                    selectedColumn.BorderBrush = "White";
                    return;
                }
                else if (this.SelectedType.Id == (int)FloorTypes.Damper)
                {
                    selectedColumn.ColumnType = (int)FloorTypes.Damper;
                    selectedColumn.BackgroundImage = "";
                    selectedColumn.ColumnLabel = "";
                    selectedColumn.ColumnDescription = Columns.Select(x => x.ColumnDescription.Trim()).GetUniqueName(40, "Floor Area-Dampers");
                    selectedColumn.BorderBrush = "White";
                    return;
                }

                else if (this.SelectedType.Id == (int)FloorTypes.Floor_Labels)
                {
                    selectedColumn.ColumnType = (int)FloorTypes.Floor_Labels;
                    selectedColumn.BackgroundImage = "";
                    selectedColumn.ColumnLabel = "Label";
                    selectedColumn.ColumnDescription = Columns.Select(x => x.ColumnDescription.Trim()).GetUniqueName(40, "Floor Labels");
                    selectedColumn.BorderBrush = "White";

                    return;
                }
                else if (this.SelectedType.Id == (int)FloorTypes.Shaft)
                {
                    selectedColumn.ColumnType = (int)FloorTypes.Shaft;
                    selectedColumn.BackgroundImage = "";
                    selectedColumn.ColumnLabel = "";
                    selectedColumn.ColumnDescription = Columns.Select(x => x.ColumnDescription.Trim()).GetUniqueName(40, "Shaft");
                    selectedColumn.BorderBrush = "Transparent";
                    return;
                }
            }
        }

        /// <summary>
        /// Method to move a column to left
        /// </summary>
        private void LeftMove()
        {
            if (SelectedColumn != null)
            {
                // Columns are swapped by copying their fields, not by moving objects, so each
                // Column instance keeps its grid position and ColumnNumber.
                int index = Columns.IndexOf(SelectedColumn);
                if (index > 0)
                {
                    int previousItemIndex = index - 1;
                    var tempItem = Columns[previousItemIndex];
                    var templabel = tempItem.ColumnLabel;
                    var tempbackgroundImage = tempItem.BackgroundImage;
                    var tempcolumnType = tempItem.ColumnType;
                    var tempcolumnDescription = tempItem.ColumnDescription;
                    var tempborderBrush = tempItem.BorderBrush;
                    var tempid = tempItem.Id;
                    Columns[previousItemIndex].ColumnLabel = SelectedColumn.ColumnLabel;
                    Columns[previousItemIndex].BackgroundImage = SelectedColumn.BackgroundImage;
                    Columns[previousItemIndex].ColumnType = SelectedColumn.ColumnType;
                    Columns[previousItemIndex].ColumnDescription = SelectedColumn.ColumnDescription;
                    Columns[previousItemIndex].Id = SelectedColumn.Id;
                    Columns[previousItemIndex].BorderBrush = SelectedColumn.BorderBrush;
                    Columns[index].ColumnLabel = templabel;
                    Columns[index].BackgroundImage = tempbackgroundImage;
                    Columns[index].ColumnType = tempcolumnType;
                    Columns[index].ColumnDescription = tempcolumnDescription;
                    Columns[index].Id = tempid;
                    Columns[index].BorderBrush = tempborderBrush;
                    // tempItem is the instance now holding the moved data, so selection follows
                    // the moved column.
                    SelectedColumn = tempItem;
                }
            }
        }

        /// <summary>
        /// Method to move a column to Right
        /// </summary>
        private void RightMove()
        {
            if (SelectedColumn != null)
            {
                int index = Columns.IndexOf(SelectedColumn);
                // The last column cannot move right.
                if (Columns.Count - 1 > index)
                {
                    int nextItemIndex = index + 1;
                    var tempItem = Columns[nextItemIndex];
                    var templabel = tempItem.ColumnLabel;
                    var tempbackgroundImage = tempItem.BackgroundImage;
                    var tempcolumnType = tempItem.ColumnType;
                    var tempcolumnDescription = tempItem.ColumnDescription;
                    var tempborderBrush = tempItem.BorderBrush;
                    var tempid = tempItem.Id;
                    Columns[nextItemIndex].ColumnLabel = SelectedColumn.ColumnLabel;
                    Columns[nextItemIndex].BackgroundImage = SelectedColumn.BackgroundImage;
                    Columns[nextItemIndex].ColumnType = SelectedColumn.ColumnType;
                    Columns[nextItemIndex].ColumnDescription = SelectedColumn.ColumnDescription;
                    Columns[nextItemIndex].Id = SelectedColumn.Id;
                    Columns[nextItemIndex].BorderBrush = SelectedColumn.BorderBrush;
                    Columns[index].ColumnLabel = templabel;
                    Columns[index].BackgroundImage = tempbackgroundImage;
                    Columns[index].ColumnType = tempcolumnType;
                    Columns[index].ColumnDescription = tempcolumnDescription;
                    Columns[index].Id = tempid;
                    Columns[index].BorderBrush = tempborderBrush;
                    SelectedColumn = tempItem;
                }
            }
        }

        /// <summary>
        /// Method to Close the Building Layout Window
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        bool Cancel(bool value)
        {
            Schematic.DeletedColumns = new List<Column>();
            // Restores the snapshot from construction and drops pending deletions; a new
            // collection object is assigned, so the Columns property here still points at the
            // edited one.
            Schematic.BuildingSchematicLayout = new ObservableCollection<Column>(PreviousColumns);
            return true;
        }

        /// <summary>
        /// Method to Save the Building Layout Window
        /// </summary>
        /// <param name="value"></param>
        bool Save(bool value)
        {
            // Every column needs a non-blank header label before saving.
            if (Schematic.BuildingSchematicLayout.Any(x => string.IsNullOrWhiteSpace(x.ColumnDescription)))
            {
                this.DialogService.OpenMessage("Header Label Required.", "");
                return false;
            }
            // Headers are compared after trimming and case-sensitively, so "Fan" and "Fan " count
            // as duplicates but "fan" and "Fan" do not.
            if (Schematic.BuildingSchematicLayout.Select(x => x.ColumnDescription.Trim()).
                    GroupBy(i => i).Any(g => g.Count() > 1))
            {
                this.DialogService.OpenMessage("Duplicate names are not allowed.Please enter unique name for Header Label.", "");
                return false;
            }
            return true;
        }

        #endregion


    }
}
