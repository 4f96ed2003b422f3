/*
 * Backs a grid-style editor for the configuration database. Load opens the database file, records
 * the start time, builds eight item collections and selects the first. Setting ItemCollection
 * opens the database, unloads the previous collection, loads the new one, closes the database
 * again, and empties the clipboard and selection. Copy, Paste and Delete work on the cells in
 * Selection, and Paste and Delete push each batch of changed values onto the current collection's
 * undo list. The filter commands hide rows by comparing their value in the focused cell's column
 * with that cell's text. Every command except Copy relies on ItemCollection, which only Load sets.
 */
namespace Matrix.ConfigurationTool.DatabaseEditor
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Windows.Input;
    using Matrix.Common;
    using Matrix.Common.Db;
    using Matrix.Common.Ui;
    using Matrix.ConfigurationTool.ViewModels;
    using Prism.Mvvm;

    internal sealed class DatabaseEditorViewModel : BindableBase
    {
        /// <summary>
        /// Backing field for ItemCollection; assign through the property so that the swap loads
        /// data.
        /// </summary>
        private IItemCollectionViewModel _itemCollection;

        /// <summary>
        /// True while a filter has hidden rows; ClearFilterCommand reads it as its CanExecute
        /// condition.
        /// </summary>
        private bool _isFiltered;

        #region Constructors

        public DatabaseEditorViewModel
        (
            IMatrixFileSystem fileSystem,
            IMstStatDB mstStatDb,
            SystemFileLocator fileLocator,
            IFileDialog2 fileDialog
        )
        {
            this.FileSystem = fileSystem;
            this.MstStatDb = mstStatDb;
            this.FileLocator = fileLocator;
            this.FileDialog = fileDialog;

            this.LoadCommand = new DelegateCommand(this.Load);
            this.UnloadCommand = new DelegateCommand(this.Unload);
            this.CopyCommand = new DelegateCommand(this.Copy);
            this.PasteCommand = new DelegateCommand(this.Paste);
            this.FilterByCommand = new DelegateCommand(this.FilterBy);
            this.FilterExcludingCommand = new DelegateCommand(this.FilterExcluding);
            // Clear filter is enabled only while IsFiltered is true; the IsFiltered setter
            // re-raises CanExecuteChanged.
            this.ClearFilterCommand = new DelegateCommand(this.ClearFilter, () => this.IsFiltered);
            this.DeleteCommand = new DelegateCommand(this.Delete);
        }

        #endregion


        #region Properties

        private IMstStatDB MstStatDb { get; }

        /// <summary>
        /// Set by Load and disposed by Unload; each user opens and closes it around its own work
        /// rather than keeping it open.
        /// </summary>
        private DaoDatabase Database { get; set; }

        private IMatrixFileSystem FileSystem { get; }

        private SystemFileLocator FileLocator { get; }

        private IFileDialog2 FileDialog { get; }

        public ICommand LoadCommand { get; }

        public ICommand UnloadCommand { get; }

        public ICommand CopyCommand { get; }

        public ICommand PasteCommand { get; }

        public ICommand FilterByCommand { get; }

        public ICommand FilterExcludingCommand { get; }

        public ICommand DeleteCommand { get; }

        public DelegateCommand ClearFilterCommand { get; }

        public bool CanPaste => this.Clipboard.Any();

        public bool IsFiltered
        {
            get { return this._isFiltered; }

            private set
            {
                // SetProperty returns true only when the value actually changed, so the command
                // re-queries CanExecute only on a real change.
                if (this.SetProperty(ref this._isFiltered, value))
                {
                    this.ClearFilterCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Starts as an empty array so Paste and CanPaste work before any Copy; it is replaced by
        /// Copy and emptied whenever the collection changes.
        /// </summary>
        private IReadOnlyCollection<CopiedValue> Clipboard { get; set; } = Enumerable.Empty<CopiedValue>().ToArray();

        /// <summary>
        /// Cells picked in the grid; each entry carries its row, column, cell and column data
        /// contexts, and whether it has focus.
        /// </summary>
        public IEnumerable<DataContextSelection> Selection { get; set; } = Enumerable.Empty<DataContextSelection>();

        public ObservableCollection<IItemCollectionViewModel> ItemCollections { get; } =
            new ObservableCollection<IItemCollectionViewModel>();

        #endregion


        #region Methods

        private void Load()
        {
            // Opens the configuration database file with the password constant from MatrixDb.
            this.Database = new DaoDatabase(this.FileSystem.ConfigurationSystem.MatrixDbFile, MatrixDb.MatDBPwd);
            // RecordUse opens and closes the database itself, so it runs before any collection
            // needs the connection.
            this.RecordUse();
            this.ItemCollections.AddRange
            (
                new NetworksViewModel(this.Database, this.MstStatDb),
                new GatewaysViewModel(this.Database),
                new NodesViewModel(this.Database, this.MstStatDb),
                new DeviceIconsViewModel(this.Database, this.MstStatDb, this.FileLocator, this.FileDialog),
                new NavigationIconsViewModel(this.Database, this.FileLocator, this.FileDialog),
                new MacroButtonsViewModel(this.Database, this.FileLocator, this.FileDialog),
                new AudioButtonsViewModel(this.Database, this.FileLocator, this.FileDialog),
                new InformationLabelsViewModel(this.Database, this.FileLocator, this.FileDialog)
            );

            // Goes through the ItemCollection setter, so the first collection (networks) is loaded
            // here.
            this.ItemCollection = this.ItemCollections[0];
        }

        private void Unload()
        {
            BusyIndicator.Show();
            // The null-conditionals make Unload before Load do nothing beyond showing the busy
            // indicator.
            this.ItemCollection?.Unload();
            this.Database?.Dispose();
        }

        public IItemCollectionViewModel ItemCollection
        {
            get { return this._itemCollection; }

            set
            {
                // Kept so the previous collection can be unloaded after the field has been
                // swapped.
                var old = this._itemCollection;

                // Reassigning the current collection returns false here and skips the reload
                // entirely.
                if (this.SetProperty(ref this._itemCollection, value))
                {
                    BusyIndicator.Show();

                    // Open runs before the try, so if Open itself throws, the finally's Close is
                    // not reached.
                    this.Database.Open();

                    try
                    {
                        old?.Unload();
                        value.Load();
                        // Copied cells carry row and column positions from the old grid, so they
                        // are dropped rather than pasted into a different collection.
                        this.Clipboard = Enumerable.Empty<CopiedValue>().ToList();
                        this.Selection = Enumerable.Empty<DataContextSelection>();
                        this.ClearFilterCommand.RaiseCanExecuteChanged();
                    }
                    finally
                    {
                        // Runs even when Load or Unload throws, so the database is not left open
                        // after a swap.
                        this.Database.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Stores each selected cell's position and current value, replacing any earlier copy.
        /// </summary>
        private void Copy() => this.Clipboard = this.Selection.Select(s => new CopiedValue(s)).ToList();

        private void Paste()
        {
            // With nothing copied, Paste returns early and adds no undo entry.
            if (this.Clipboard.Count == 0)
            {
                return;
            }

            BusyIndicator.Show();
            var changes = new List<PropertyChange>();
            // The copied block repeats every maxColumn columns and maxRow rows, measured in
            // absolute grid positions. Example: copied cells (4,2) and (5,2) give maxColumn 6 and
            // maxRow 3.
            var maxColumn = this.Clipboard.Max(x => x.Column) + 1;
            var maxRow = this.Clipboard.Max(x => x.Row) + 1;

            foreach (var selected in this.Selection)
            {
                if (selected.DataContext is IPropertyValueViewModel item)
                {
                    // Continuing the example, a selected cell at column 10, row 5 gives 10 % 6 = 4
                    // and 5 % 3 = 2, so it receives the value copied from (4,2). With duplicate
                    // positions, the first copied entry wins.
                    var copied = this
                                .Clipboard
                                .FirstOrDefault
                                (
                                    x => selected.Column % maxColumn == x.Column && selected.Row % maxRow == x.Row
                                );

                    // Cells that map to no copied position, such as column 3 in the example, are
                    // left unchanged.
                    if (copied != null)
                    {
                        var oldValue = item.Value;
                        // Only when SetValue reports true is the previous value recorded, so the
                        // undo entry restores exactly the cells that changed.
                        if (item.SetValue(copied.Value))
                        {
                            changes.Add(new PropertyChange(item, oldValue));
                        }
                    }
                }
            }

            // Adds one undo entry for the whole paste, even when its change list is empty.
            this.ItemCollection.AddUndo(new Undo(changes.ToArray()));
        }

        private void Delete()
        {
            var changes = new List<PropertyChange>();

            foreach (var selected in this.Selection)
            {
                if (selected.DataContext is IPropertyValueViewModel item)
                {
                    var oldValue = item.Value;
                    // Delete mirrors Paste: ClearValue replaces SetValue, and every selected value
                    // cell is cleared without any position mapping.
                    if (item.ClearValue())
                    {
                        changes.Add(new PropertyChange(item, oldValue));
                    }
                }
            }

            // Adds one undo entry for all cleared cells, even when its change list is empty.
            this.ItemCollection.AddUndo(new Undo(changes.ToArray()));
        }

        /// <summary>
        /// Keeps rows whose text equals the focused cell's text, ignoring case under the current
        /// culture.
        /// </summary>
        private void FilterBy() => this.Filter((x, y) =>
                                               string.Compare(x, y, StringComparison.CurrentCultureIgnoreCase) == 0);

        /// <summary>
        /// Keeps rows whose text differs from the focused cell's text under the same
        /// case-insensitive comparison.
        /// </summary>
        private void FilterExcluding() => this.Filter((x, y) =>
                                                      string.Compare(x, y, StringComparison.CurrentCultureIgnoreCase)
                                                      != 0);

        private void Filter(Func<string, string, bool> stringComparer)
        {
            // The filter value and column come only from the focused cell; without one, nothing
            // happens.
            var selection = this.Selection.FirstOrDefault(s => s.IsFocused);

            if (selection == null)
            {
                return;
            }

            // Only column contexts of type PropertyDefinitionViewModel supply the PropertyPath
            // used to read each row's value.
            if (!(selection.ColumnDataContext is PropertyDefinitionViewModel column))
            {
                return;
            }

            BusyIndicator.Show();
            // Falls back to the empty string when the cell has no data context.
            var match = (selection.DataContext as IPropertyValueViewModel)?.ToString()
                        ??
                        selection.DataContext?.ToString() ?? string.Empty;

            // Only rows that are still visible are tested, so successive filters narrow the list:
            // FilterBy "A" followed by FilterExcluding "B" leaves the rows that match A and not B.
            foreach (var item in this.ItemCollection.Items.Where(i => i.IsVisible))
            {
                // A row with no value yields null; string.Compare orders null before every string,
                // including the empty one, so such a row matches only FilterExcluding.
                var value = item.GetValue(column.PropertyPath)?.ToString();
                item.IsVisible = stringComparer(value, match);
            }

            this.IsFiltered = true;
        }

        private void ClearFilter()
        {
            // Shows every item again, regardless of how many filters were applied.
            this.ItemCollection.Items.ForEach(i => i.IsVisible = true);
            this.IsFiltered = false;
        }

        private void RecordUse()
        {
            this.Database.Open();
            // If the create statement reports failure, the table is treated as existing and its
            // rows are deleted, so the table normally ends with one row.
            if (!this.Database.Execute("CREATE TABLE DatabaseEditorLastStart (LastStart DATETIME)"))
            {
                this.Database.Execute("DELETE FROM [DatabaseEditorLastStart]");
            }

            // Writes the current local time as the single last-start row.
            this.Database.Execute(new SqlInsertCommand("DatabaseEditorLastStart").Add("LastStart", DateTime.Now)
                                                                                 .ToString());
            this.Database.Close();
        }

        #endregion


        /// <summary>
        /// Snapshot of one copied cell: its grid position and the value it held at copy time.
        /// </summary>
        private sealed class CopiedValue
        {
            #region Constructors

            public CopiedValue(DataContextSelection selection)
            {
                this.Column = selection.Column;
                this.Row = selection.Row;

                // For a value cell, the wrapped Value is stored; any other data context is stored
                // as the object itself.
                if (selection.DataContext is IPropertyValueViewModel valueViewModel)
                {
                    this.Value = valueViewModel.Value;
                    return;
                }

                this.Value = selection.DataContext;
            }

            #endregion


            #region Properties

            public int Column { get; }

            public object Value { get; }

            public int Row { get; }

            #endregion
        }
    }
}
