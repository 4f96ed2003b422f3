using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Input;
using Matrix.Common;
using Matrix.Common.Db;
using static Matrix.Common.Db.HistoryDB;
using Prism.Mvvm;

namespace Matrix.Workstation.History.ViewModels
{
    /// <summary>
    /// View model for the grid history filter.
    /// </summary>
    internal sealed class HistoryGridFilterControlViewModel : BindableBase
    {
        private QueryViewModel _currentQuery;
        private ObservableCollection<QueryViewModel> _queries;
        private ObservableCollection<NetworkFilterViewModel> _networkFilters;
        private ObservableCollection<ScreenFilterViewModel> _screenFilters;

        private bool _includeChildScreens = true;

        public HistoryGridFilterControlViewModel(
            DialogService dialogService,
            HistoryDataAccessor historyDataAccessor,
            WorkstationData workstationData)
        {
            DialogService = dialogService;
            HistoryDataAccessor = historyDataAccessor;
            WorkstationData = workstationData;

            AppliedFilters = new SqlPredicateGroupCollectionViewModel(HistoryDataAccessor);

            DateTimeFilterCommand = new DelegateCommand(DateTimeFilter);
            RemoveAppliedFilterCommand = new DelegateCommand<object>(RemoveAppliedFilter);
            ClearAllFiltersCommand = new DelegateCommand(() => ClearFilters());
            StatusClassFilterCommand = new DelegateCommand(StatusClassFilter);

            SaveQueryCommand = new DelegateCommand(SaveQuery);
            RenameQueryCommand = new DelegateCommand(RenameQuery);
            DeleteQueryCommand = new DelegateCommand(DeleteQuery);
        }

        /// <summary>Fires when a filter is changed and a new custom query is built.</summary>
        public event EventHandler<SqlQueryCommand> FilterChanged;

        public SqlQueryCommand Sql { get; private set; } = new SqlQueryCommand("History");

        private HistoryDataAccessor HistoryDataAccessor { get; }
        private DialogService DialogService { get; }
        private WorkstationData WorkstationData { get; }

        /// <summary>Filter history by Date and Time.</summary>
        public ICommand DateTimeFilterCommand { get; }

        /// <summary>Filter history by Status Class.</summary>
        public ICommand StatusClassFilterCommand { get; }

        /// <summary>Save the selected query.</summary>
        public ICommand SaveQueryCommand { get; }

        /// <summary>Rename the selected query.</summary>
        public ICommand RenameQueryCommand { get; }

        /// <summary>Delete the selected query.</summary>
        public ICommand DeleteQueryCommand { get; }

        /// <summary>Clear all filters from the filter tree.</summary>
        public ICommand ClearAllFiltersCommand { get; }

        /// <summary>Remove an applied filter from the filter tree.</summary>
        public ICommand RemoveAppliedFilterCommand { get; }

        /// <summary>The predefined and user-defined queries.</summary>
        public ObservableCollection<QueryViewModel> Queries
        {
            get => _queries;
            private set => SetProperty(ref _queries, value);
        }

        /// <summary>The filters that have been applied to the view.</summary>
        public SqlPredicateGroupCollectionViewModel AppliedFilters { get; }

        /// <summary>The filters for each network.</summary>
        public ObservableCollection<NetworkFilterViewModel> NetworkFilters
        {
            get => _networkFilters;
            private set => SetProperty(ref _networkFilters, value);
        }

        /// <summary>The filters for each screen.</summary>
        public ObservableCollection<ScreenFilterViewModel> ScreenFilters
        {
            get => _screenFilters;
            private set => SetProperty(ref _screenFilters, value);
        }

        /// <summary>The current selected query.</summary>
        public QueryViewModel CurrentQuery
        {
            get => _currentQuery;
            set
            {
                // Only saved queries carry a positive Id; the blank entry at Id 0 (and any Id
                // below it) means "no saved query", so picking it leaves Sql and the applied
                // filters untouched.
                if (SetProperty(ref _currentQuery, value) && CurrentQuery != null && CurrentQuery.Id > 0)
                {
                    HistoryQuery query = HistoryDataAccessor.GetQuery(CurrentQuery.Id);
                    SqlQueryCommand filter = query.Query.ToSqlQueryCommand();
                    if (filter == null)
                    {
                        // Corrupted query item. Delete it from the database and the query list.
                        HistoryDataAccessor.Delete(query);
                        // Setting CurrentQuery again re-enters this setter; the target has Id <=
                        // 0, so the nested call never reaches the database. If no blank entry
                        // exists it becomes null.
                        CurrentQuery = Queries.FirstOrDefault(q => q.Id <= 0);
                        Queries.Remove(value);
                        return;
                    }

                    // Sql is replaced outright, so any custom predicates built before picking the
                    // saved query are dropped.
                    Sql = filter;
                    AppliedFilters.UpdateAppliedFilterTree(Sql);
                    FilterChanged?.Invoke(this, Sql);
                }
            }
        }

        /// <summary>
        /// Include sub-screens when filtering.
        /// </summary>
        public bool IncludeChildScreens
        {
            get => _includeChildScreens;
            set
            {
                if (SetProperty(ref _includeChildScreens, value))
                {
                    // if a screen is selected, re-apply the new filter.
                    ScreenFilterViewModel rootFilter = ScreenFilters.FirstOrDefault();
                    // Only the first selected screen found in a depth-first walk is re-applied;
                    // with none selected, toggling this flag changes nothing in the query.
                    ScreenFilterViewModel filter = rootFilter?.Flatten(s => s.Screens).FirstOrDefault(s => s.IsSelected);
                    if (filter != null)
                    {
                        AddScreenFilter(filter);
                    }
                }
            }
        }

        /// <summary>
        /// Loads the filters for the filter tree ready to be applied.
        /// </summary>
        public void Load()
        {
            Queries = new ObservableCollection<QueryViewModel>(
                HistoryDataAccessor.SavedQueries.Select(query => new QueryViewModel(query.Id) { Name = query.Name }));
            // The blank entry is kept at index 0 with Id 0 so ClearCurrentQuery always has an item
            // to fall back to.
            Queries.Insert(0, new QueryViewModel(0));
            ClearCurrentQuery();

            // The trees are rebuilt only when one of them is missing or empty, so selections
            // survive repeated loads; a database change to networks or screens is not picked up
            // while both trees hold items.
            if ((NetworkFilters?.Count ?? 0) == 0 || (ScreenFilters?.Count ?? 0) == 0)
            {
                NetworkFilters = new ObservableCollection<NetworkFilterViewModel>(GetNetworks());
                ScreenFilters = new ObservableCollection<ScreenFilterViewModel>(GetScreens());
            }

            // Don't reset the Network and Screen filters. These are preserved from filter to filter.
            AppliedFilters.Clear();
            // The predicates are cleared in place rather than creating a new SqlQueryCommand, so
            // anyone holding the Sql instance sees the reset.
            Sql.Predicates.Clear();
        }

        /// <summary>
        /// Save the applied filter.
        /// </summary>
        public void Save()
        {
            // Stores the query text; ApplySavedFilter parses it back with ToSqlQueryCommand.
            HistoryDataAccessor.LastFilter = Sql.ToString();
        }

        /// <summary>
        /// Applies a previously saved filter.
        /// </summary>
        public void ApplySavedFilter(string filter)
        {
            // A null or blank string keeps the current Sql, but the filter tree and listeners are
            // still refreshed.
            if (!string.IsNullOrWhiteSpace(filter))
            {
                // Text that cannot be parsed falls back to an empty History query rather than
                // leaving Sql null.
                Sql = filter.ToSqlQueryCommand() ?? new SqlQueryCommand("History");
            }
            ApplyCustomQuery();
        }

        /// <summary>
        /// Add the selected device filter. Remove the network, node, device filters if any.
        /// </summary>
        /// <param name="deviceAddress">The device to filter.</param>
        public void AddDeviceFilter(DeviceAddress deviceAddress)
        {
            // Remove existing network, node, and device predicates
            AppliedFilters
                .Where(g => g.Id == HistoryFilterGroup.Device)
                .SelectMany(p => p.Predicates)
                .ForEach(p => Sql.RemovePredicatesWithField(p.Model.Field));

            // Device predicates are removed by field, using the fields shown in the Device group
            // of the applied tree, so a stale network or node predicate cannot stay alongside the
            // new device one.
            Sql.AddDeviceFilter(deviceAddress.Network, deviceAddress.Node, deviceAddress.Device);
            ClearNetworkSelection();
            ApplyCustomQuery();
        }

        /// <summary>
        /// Adds an sql predicate to the custom query.
        /// </summary>
        /// <param name="sqlPredicate">The predicate to apply.</param>
        /// <param name="deleteFieldFilter">When true, deletes any filters that apply to the field.</param>
        public void AddFilter(SqlPredicate sqlPredicate, bool deleteFieldFilter = false)
        {
            if (deleteFieldFilter)
            {
                Sql.RemovePredicatesWithField(sqlPredicate.Field);
            }

            // When TryAdd refuses the predicate nothing is refreshed, so the combo keeps its
            // current query and FilterChanged is not raised.
            if (Sql.TryAdd(sqlPredicate))
            {
                ApplyCustomQuery();
            }
        }

        /// <summary>
        /// Clears selection on all network, node, device, and screen filters.
        /// </summary>
        public void ClearFilters(bool refreshDisplay = true)
        {
            // With no predicates the tree selections are left as they are and no refresh or event
            // happens.
            if (Sql.Predicates.Count > 0)
            {
                Sql.Predicates.Clear();
                ClearScreenSelection();
                ClearNetworkSelection();
                if (refreshDisplay)
                {
                    ApplyCustomQuery();
                }
            }
        }

        /// <summary>
        /// Updates the display of nodes and devices in the tree.
        /// </summary>
        public void UpdateDisplay()
        {
            NetworkFilters
                .SelectMany(network => network.Nodes)
                .ForEach(node =>
                {
                    // These flags read the same settings for every node; they are computed inside
                    // the loop but do not depend on the node.
                    bool isDescriptionDisplay = WorkstationData.DeviceLabelFormat.DeviceLabel == DeviceDisplay.Description;
                    bool isNodeDescriptionDisplay = WorkstationData.DeviceLabelFormat.NodeLabel == NodeDisplay.Description;
                    // Alias is used only when it is not empty; for example, an empty alias with
                    // address "12" displays "12".
                    node.DisplayName = isNodeDescriptionDisplay ? node.Alias.DefaultIfEmpty(node.Address) : node.Address;

                    node.Devices.ForEach(device =>
                    {
                        device.DisplayName = isDescriptionDisplay ?
                            device.Description.DefaultIfEmpty(device.Address) :
                            device.Address;
                    });
                });

            // Sorting comes after the names change, since the display names may now order
            // differently.
            NetworkFilters.ForEach(n => n.SortNodes());
        }

        /// <summary>
        /// Load the network -> node -> device structure for the tree view into an list of models.
        /// </summary>
        /// <returns>A list of network view models.</returns>
        private IEnumerable<NetworkFilterViewModel> GetNetworks()
        {
            List<NetworkFilterViewModel> networks = new List<NetworkFilterViewModel>();

            foreach (INetwork dbNetwork in HistoryDataAccessor.GetNetworks())
            {
                NetworkFilterViewModel networkFilter = new NetworkFilterViewModel(dbNetwork.Address, dbNetwork.Name);
                // Every network, node and device item is wired to OnTreeFilterChange, so selecting
                // any of them in the tree edits the query.
                networkFilter.PropertyChanged += OnTreeFilterChange;

                foreach (INode dbNode in dbNetwork.Nodes)
                {
                    NodeFilterViewModel nodeFilter = new NodeFilterViewModel(dbNode.Address, dbNode.Description)
                    {
                        DisplayName = this.WorkstationData.DeviceLabelFormat.NodeLabel == NodeDisplay.Description ?
                            dbNode.Description.DefaultIfEmpty(dbNode.Address) :
                            dbNode.Address
                    };
                    nodeFilter.PropertyChanged += OnTreeFilterChange;

                    foreach (IDevice dbDevice in dbNode.Devices)
                    {
                        DeviceFilterViewModel deviceFilter = new DeviceFilterViewModel(
                            dbDevice.Address, dbDevice.Description)
                        {
                            DisplayName = this.WorkstationData.DeviceLabelFormat.DeviceLabel == DeviceDisplay.Description ?
                                dbDevice.Description.DefaultIfEmpty(dbDevice.Address) :
                                dbDevice.Address
                        };
                        deviceFilter.PropertyChanged += OnTreeFilterChange;

                        nodeFilter.Devices.Add(deviceFilter);
                    }

                    networkFilter.Nodes.Add(nodeFilter);
                }

                networks.Add(networkFilter);
            }
            return networks;
        }

        /// <summary>
        /// Load the screen structure for the tree view into a list of models.
        /// </summary>
        /// <returns>A list of hierarchical screen view models.</returns>
        private IEnumerable<ScreenFilterViewModel> GetScreens()
        {
            // This simply adds the root screen as an item in a list; however, the tree structure of the database
            // handles the hierarchy of the screens. GetScreenRecursive will call the same function in each screen's
            // sub screen list.
            return new List<ScreenFilterViewModel> { GetScreenRecursive(HistoryDataAccessor.GetRootScreen(), null) };
        }

        /// <summary>
        /// Reads data from the database and converts it to the screens model.
        /// </summary>
        /// <param name="dbScreen">The database item.</param>
        /// <param name="parent">The screen to contain this item.</param>
        /// <returns>A model representing the database item and all sub screens.</returns>
        private ScreenFilterViewModel GetScreenRecursive(IScreen dbScreen, ScreenFilterViewModel parent)
        {
            // Each screen keeps its parent link so AddScreenFilter can build the full path back to
            // the root.
            ScreenFilterViewModel screenFilter = new ScreenFilterViewModel(dbScreen.Name, parent);
            screenFilter.PropertyChanged += OnTreeFilterChange;

            foreach (IScreen dbScreen2 in dbScreen.Screens)
            {
                screenFilter.Screens.Add(GetScreenRecursive(dbScreen2, screenFilter));
            }

            return screenFilter;
        }

        /// <summary>
        /// Deletes the currently selected query.
        /// </summary>
        private void DeleteQuery()
        {
            // Only saved queries (positive Id) can be deleted, and only after the user confirms.
            if (CurrentQuery == null ||
                CurrentQuery.Id <= 0 ||
                !DialogService.Prompt(
                    "History".Translate(2181),
                    "Delete Selected Query".Translate(9877)))
            {
                return;
            }

            QueryViewModel deletedQuery = CurrentQuery;
            // FirstOrDefault returns null when the query is already gone from the database; Delete
            // then receives null.
            HistoryDataAccessor.Delete(HistoryDataAccessor.SavedQueries.FirstOrDefault(q => q.Id == deletedQuery.Id));
            // The selection moves to the blank entry before removal, so the combo never points at
            // an item that is no longer in the list.
            ClearCurrentQuery();
            Queries.Remove(deletedQuery);
        }

        /// <summary>
        /// Renames the currently selected query.
        /// </summary>
        private void RenameQuery()
        {
            if (CurrentQuery == null || CurrentQuery.Id <= 0)
            {
                return;
            }

            HistoryQuery currentQuery = HistoryDataAccessor.GetQuery(CurrentQuery.Id);

            string newName = EditQuery("Rename Query".Translate(9873), currentQuery);
            // Null means the dialog was cancelled; an unchanged name skips the write.
            if (newName != null && newName != currentQuery.Name)
            {
                HistoryDataAccessor.WriteQuery(new HistoryQuery(currentQuery.Id, newName, currentQuery.Query));
                CurrentQuery.Name = newName;
            }
        }

        /// <summary>
        /// Saves the current query to the database.
        /// </summary>
        private void SaveQuery()
        {
            string newName = EditQuery("Save Query".Translate(9876));
            if (newName != null)
            {
                HistoryQuery newQuery = new HistoryQuery(newName, Sql.ToString());
                newQuery = HistoryDataAccessor.WriteQuery(newQuery);
                QueryViewModel queryViewModel = new QueryViewModel(newQuery.Id) { Name = newQuery.Name };
                Queries.Add(queryViewModel);
                // Selecting the new query goes through the CurrentQuery setter, which reloads it
                // from the database and raises FilterChanged.
                CurrentQuery = queryViewModel;
            }
        }

        /// <summary>
        /// Repeats the name dialog until the user cancels or enters a name that no other saved
        /// query has. Names are trimmed before comparison, so " A " clashes with "A". Passing the
        /// query being renamed excludes it, so it may keep its own name.
        /// </summary>
        private string EditQuery(string prompt, HistoryQuery query = null)
        {
            while (true)
            {
                string newName = DialogService.EditQueryName(prompt, query?.Name)?.Trim();

                // Cancelled edit.
                if (newName == null)
                {
                    return null;
                }

                // Check for duplicate name.
                if (!HistoryDataAccessor.SavedQueries.Where(q => q != query).Any(q => (q.Name ?? string.Empty).Trim() == newName))
                {
                    return newName;
                }

                DialogService.ShowError("Error".Translate(4866), "Duplicate Name".Translate(868));
            }
        }

        /// <summary>
        /// Adds a tree filter of status class to the custom query.
        /// </summary>
        private void StatusClassFilter()
        {
            // A cancelled dialog (null) or an empty choice leaves the existing status class filter
            // untouched.
            List<string> statusClasses = DialogService.GetStatusClassFilter(HistoryDataAccessor.GetStatusClasses())?.ToList() ?? new List<string>();
            if (statusClasses.Count > 0)
            {
                Sql.RemovePredicatesWithField(HistoryTable.StatusClass);
                if (statusClasses.Count == 1)
                {
                    Sql.TryAdd(new SqlEqualityPredicate(
                        HistoryTable.StatusClass, SqlEqualityOperator.Equal, statusClasses[0]));
                }
                else if (statusClasses.Count > 1)
                {
                    // Add individual filters for the status classes the user didn't select
                    foreach (StatusClass dbStatusClass in HistoryDataAccessor.GetStatusClasses())
                    {
                        // With several classes chosen, each class left out gets its own excluding
                        // predicate. For example, choosing 3 of 5 classes adds 2 predicates.
                        if (!statusClasses.Contains(dbStatusClass.Name))
                        {
                            Sql.TryAdd(new SqlEqualityPredicate(
                                HistoryTable.StatusClass, SqlEqualityOperator.Equal, dbStatusClass.Name, true));
                        }
                    }
                }
                ApplyCustomQuery();
            }
        }

        /// <summary>
        /// Gets the date and time filter based on the user settings from the dialog and applies it to the query.
        /// </summary>
        private void DateTimeFilter()
        {
            ITimeDateFilter filter = DialogService.GetTimeDateFilter(HistoryDataAccessor.ColumnSettings, HistoryTable.TimeLocal);

            if (filter == null)
            {
                return;
            }

            // Remove existing time filters.
            Sql.RemovePredicatesWithField(filter.TimeFieldName);

            switch (filter.TimeDateFilterType)
            {
                case TimeDateFilterType.Today:
                    AddFilter(new SqlEqualityPredicate(filter.TimeFieldName, SqlEqualityOperator.Equal, "TODAY"));
                    break;

                case TimeDateFilterType.Yesterday:
                    AddFilter(new SqlEqualityPredicate(filter.TimeFieldName, SqlEqualityOperator.Equal, "YESTERDAY"));
                    break;

                case TimeDateFilterType.ThisMonth:
                    AddFilter(new SqlEqualityPredicate(filter.TimeFieldName, SqlEqualityOperator.Equal, "MONTH"));
                    break;

                case TimeDateFilterType.PreviousDays:
                    AddFilter(new SqlEqualityPredicate(
                        filter.TimeFieldName,
                        SqlEqualityOperator.Equal,
                        $"{"LAST"} {filter.PreviousDays}"));
                    break;

                case TimeDateFilterType.TimeRange:
                    AddFilter(new SqlRangePredicate(filter.TimeFieldName, filter.TimeRangeStart, filter.TimeRangeEnd));
                    break;
            };
        }

        /// <summary>
        /// Removes an applied filter from the view and the query.
        /// </summary>
        /// <param name="filterObject">The filter to remove.</param>
        private void RemoveAppliedFilter(object filterObject)
        {
            if (filterObject is SqlPredicateViewModel predicate)
            {
                AppliedFilters.RemovePredicate(predicate);
                Sql.Predicates.Remove(predicate.Model);
            }
            else if (filterObject is SqlPredicateGroupViewModel group)
            {
                AppliedFilters.Remove(group);
                group.Predicates.ForEach
                (p =>
                {
                    Sql.Predicates.Remove(p.Model);
                });
            }

            // When a whole group has gone, its tree selection is cleared so the tree matches the
            // query.
            if (AppliedFilters.All(group => group.Id != HistoryFilterGroup.Screen))
            {
                ClearScreenSelection();
            }
            if (AppliedFilters.All(group => group.Id != HistoryFilterGroup.Device))
            {
                ClearNetworkSelection();
            }

            // Refreshes by hand rather than through ApplyCustomQuery, because the tree has already
            // been edited directly.
            ClearCurrentQuery();
            FilterChanged?.Invoke(this, Sql);
        }

        /// <summary>
        /// Called by a tree value when it has been selected.
        /// </summary>
        private void OnTreeFilterChange(object sender, PropertyChangedEventArgs e)
        {
            TreeFilterViewModel filter = sender as TreeFilterViewModel;
            // Deselecting an item never edits the query; only a change to selected acts.
            if (e.PropertyName != nameof(TreeFilterViewModel.IsSelected) || filter == null || !filter.IsSelected)
            {
                return;
            }

            if (filter is ScreenFilterViewModel screenFilter)
            {
                AddScreenFilter(screenFilter);
                return;
            }

            // Set a filter for the the device, node, or network that was selected.
            NetworkFilterViewModel networkFilter = filter as NetworkFilterViewModel;
            NodeFilterViewModel nodeFilter = filter as NodeFilterViewModel;
            DeviceFilterViewModel deviceFilter = filter as DeviceFilterViewModel;
            if (networkFilter != null ||
                nodeFilter != null ||
                deviceFilter != null)
            {
                // Every network, node and device field is cleared, so only the newly selected
                // level and its parents remain.
                Sql.RemovePredicatesWithField(HistoryTable.PointAddr);
                Sql.RemovePredicatesWithField(HistoryTable.NodeAddr);
                Sql.RemovePredicatesWithField(HistoryTable.NetNum);
                Sql.RemovePredicatesWithField(HistoryTable.NetAlias);
                Sql.RemovePredicatesWithField(HistoryTable.NodeAlias);
                Sql.RemovePredicatesWithField(HistoryTable.PointAlias);
                Sql.RemovePredicatesWithField(HistoryTable.PointDesc);
            }

            if (deviceFilter != null)
            {
                Sql.RemovePredicatesWithField(HistoryTable.PointType);
                Sql.TryAdd(new SqlEqualityPredicate(HistoryTable.PointAddr, SqlEqualityOperator.Equal, deviceFilter.Address));
                // The enclosing node is found from the tree so that its node and network
                // predicates are added too; First throws if the device is not in any node.
                nodeFilter = NetworkFilters.SelectMany(network => network.Nodes).First(node => node.Devices.Contains(deviceFilter));
            }

            if (nodeFilter != null)
            {
                Sql.RemovePredicatesWithField(HistoryTable.NodeType);
                Sql.TryAdd(new SqlEqualityPredicate(HistoryTable.NodeAddr, SqlEqualityOperator.Equal, nodeFilter.Address));
                networkFilter = NetworkFilters.First(n => n.Nodes.Contains(nodeFilter));
            }

            // Every path through the network, node and device cases ends here, so the refresh runs
            // once for each selection.
            if (networkFilter != null)
            {
                Sql.TryAdd(new SqlEqualityPredicate(HistoryTable.NetNum, SqlEqualityOperator.Equal, networkFilter.Id));
                ApplyCustomQuery();
            }
        }

        /// <summary>
        /// Adds the screen filter to the query.
        /// </summary>
        /// <param name="screenFilter">The filter to apply to the query.</param>
        private void AddScreenFilter(ScreenFilterViewModel screenFilter)
        {
            StringBuilder screenPath = new StringBuilder(screenFilter.Name);
            for (ScreenFilterViewModel parent = screenFilter.Parent; parent != null; parent = parent.Parent)
            {
                // Builds the path from the root down with backslash separators; for example, Plant
                // under Site gives "Site\Plant".
                screenPath.Insert(0, "\\").Insert(0, parent.Name);
            }

            SqlEqualityOperator filterOperator = SqlEqualityOperator.Equal;
            // The trailing "%" with Contains matches the screen and every sub-screen path. A leaf
            // screen always uses an exact match.
            if (IncludeChildScreens && screenFilter.Screens.Count > 0)
            {
                screenPath.Append("%");
                filterOperator = SqlEqualityOperator.Contains;
            }

            Sql.RemovePredicatesWithField(HistoryTable.Screen);
            Sql.TryAdd(new SqlEqualityPredicate(HistoryTable.Screen, filterOperator, screenPath.ToString()));
            ApplyCustomQuery();
        }

        /// <summary>
        /// Applies a custom query.
        /// </summary>
        private void ApplyCustomQuery()
        {
            AppliedFilters.UpdateAppliedFilterTree(Sql);
            // Any custom change means the filter no longer matches a saved query, so the combo
            // returns to the blank entry.
            ClearCurrentQuery();
            FilterChanged?.Invoke(this, Sql);
        }

        /// <summary>
        /// Clears the query combo selection.
        /// </summary>
        private void ClearCurrentQuery()
        {
            // Selects the blank entry; its Id is not positive, so the setter leaves Sql unchanged.
            CurrentQuery = Queries.FirstOrDefault(q => q.Id <= 0);
        }

        /// <summary>
        /// Clears the tree screen selection.
        /// </summary>
        private void ClearScreenSelection()
        {
            ScreenFilterViewModel rootNode = ScreenFilters.FirstOrDefault();
            if (rootNode == null)
            {
                return;
            }

            // Clears every screen in the tree, not only the selected one, which also triggers
            // OnTreeFilterChange events that return early.
            rootNode.Flatten(screen => screen.Screens).ForEach(screen =>
            {
                screen.IsSelected = false;
            });
        }

        /// <summary>
        /// Clears the tree network, node, and device selection.
        /// </summary>
        private void ClearNetworkSelection()
        {
            NetworkFilters.ForEach(n => n.IsSelected = false);

            NetworkFilters
                .SelectMany(network => network.Nodes)
                .ForEach(node =>
                {
                    node.IsSelected = false;
                    node.Devices.ForEach(d => d.IsSelected = false);
                });
        }
    }
}
