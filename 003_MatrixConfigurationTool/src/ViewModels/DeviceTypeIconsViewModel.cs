/*
 * Lists the default icon for each device type, filtered by category and search text. Load creates
 * the database over two stores and starts the category selector on the all-devices category. It
 * also builds one icon view model per device type and shows all of them. Changes to SearchTerm or
 * the category run OnFilter, which rebuilds VisibleIcons from Icons. Save saves every icon,
 * visible or not, and publishes the changed event. RestoreDefaults asks once, resets each icon to
 * its default file and clears both filters.
 */
using Matrix.Common;
using System.Collections.Generic;
using System.Windows.Input;
using Prism.Mvvm;
using System.Linq;
using Matrix.Common.Db;
using System.Globalization;

namespace Matrix.ConfigurationTool.ViewModels
{
    internal sealed class DeviceTypeIconsViewModel : BindableBase
    {
        private IEnumerable<DeviceTypeIconViewModel> _visibleIcons;
        private SingleSelectionViewModel<DeviceTypeCategoryViewModel> _categories;

        public DeviceTypeIconsViewModel(IDataStore dataStore, IDialogService dialogService, SystemFileLocator fileLocator,
            DefaultIconsChangedEvent changedEvent)
        {
            DataStore = dataStore;
            DialogService = dialogService;
            FileLocator = fileLocator;
            ChangedEvent = changedEvent;
            // OnFilter reads Icons and FilterCategory, which only exist after Load.
            SearchTerm = new TextViewModel(string.Empty, OnFilter);
            RestoreDefaultsCommand = new DelegateCommand(RestoreDefaults);
            LoadCommand = new DelegateCommand(Load);
            SaveCommand = new DelegateCancelCommand(Save);
        }

        private DeviceTypeIconDatabase Database { get; set; }
        private IDataStore DataStore { get; }
        private IDialogService DialogService { get; }
        private SystemFileLocator FileLocator { get; }
        private DefaultIconsChangedEvent ChangedEvent { get; }
        private IEnumerable<DeviceTypeIconViewModel> Icons { get; set; }

        public ICommand LoadCommand { get; }
        public ICancelCommand SaveCommand { get; }
        public ICommand RestoreDefaultsCommand { get; }
        public IEnumerable<DeviceTypeIconViewModel> VisibleIcons
        {
            get => _visibleIcons;
            set => SetProperty(ref _visibleIcons, value);
        }

        public SingleSelectionViewModel<DeviceTypeCategoryViewModel> FilterCategory
        {
            get => _categories;
            set => SetProperty(ref _categories, value);
        }

        public TextViewModel SearchTerm { get; }

        private void Load()
        {
            Database = new DeviceTypeIconDatabase(DataStore.MatrixDb, DataStore.MstStatDb);
            
            var categories = Database.GetDeviceTypeCategories()
                .Select(dtc => new DeviceTypeCategoryViewModel(dtc)).ToList();
            FilterCategory = new SingleSelectionViewModel<DeviceTypeCategoryViewModel>(
                categories.FirstOrDefault(c => c.Value == PointTypeCategory.AllDeviceCategory), categories, OnFilter);

            var iconFileFactory = new FileViewModelFactory(
                new FileDestination(FileLocator, dir => dir.DeviceIcons), DialogService.FileDialog);

            Icons = (from dt in Database.GetDeviceTypeIcons()
                select new DeviceTypeIconViewModel(Database, DialogService, iconFileFactory, dt)).ToList();

            // A copy of the full list, so nothing is hidden until a filter changes.
            VisibleIcons = Icons.ToList();
        }

        private bool Save(bool parameter)
        {
                // This always reports success; icons filtered out of view are saved too.
                Icons.ForEach(icon => icon.Save());
                ChangedEvent.Publish();

                return true;
        }

        private void RestoreDefaults()
        {
            // One answer applies to every icon.
            var replaceExisting = DialogService.YesNo("Do you want to replace existing icons with the new default?".Translate());

            foreach (var icon in Icons)
            {
                // The default file name stored for the device type is resolved inside the
                // DeviceIcons directory.
                icon.RestoreDefault(FileLocator.GetIconFile(Database.GetDefaultIconFile(icon.Id), dir => dir.DeviceIcons),
                    replaceExisting);
            }

            // Both filter view models were given OnFilter as their callback, so resetting them
            // here is meant to bring back the full list.
            FilterCategory.Value = FilterCategory.Values.FirstOrDefault(c => c.Value == PointTypeCategory.AllDeviceCategory);
            SearchTerm.Value = string.Empty;
        }

        private void OnFilter()
        {
            var searchTerms = SearchTerm.Value.ToSearchTerms();
            // An icon passes when the selected category equals its category or is the all-devices
            // one, so choosing all-devices shows every category. It must also contain every search
            // term in its name, upper-cased with the current culture; an empty term list matches
            // every name.
            VisibleIcons = (from i in Icons
                            where FilterCategory.Value.Value.In(i.Category, PointTypeCategory.AllDeviceCategory)
                                      where searchTerms.All(searchTerm => i.Name.ToUpper(CultureInfo.CurrentCulture).Contains(searchTerm))
                            select i).ToList();
        }
    }
}
