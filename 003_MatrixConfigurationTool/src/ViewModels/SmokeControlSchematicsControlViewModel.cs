using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Matrix.Common;
using Prism.Mvvm;

namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    /// The smoke-control schematics beside the screen tree: the buildings of the open system. Selecting
    /// a building shows its schematic (floors, layout columns and placed devices) in BuildingSchematic.
    /// </summary>
    internal sealed class SmokeControlSchematicsControlViewModel : BindableBase
    {
        private SelectionBuildingDetails _selectedBuilding;

        public SmokeControlSchematicsControlViewModel(IDataStore dataStore, IMatrixFileSystem fileSystem, SystemFileLocator fileLocator, IDialogService dialogService, FloorplanScreenTreeViewModel screenTree)
        {
            DataStore = dataStore;
            FileSystem = fileSystem;
            DialogService = dialogService;
            BuildingSchematic = new SmokeControlBuildingSchematicViewModel(dataStore, fileSystem, fileLocator, dialogService, screenTree);
            ConfigureCommand = new DelegateCommand(Configure);
        }

        public SmokeControlBuildingSchematicViewModel BuildingSchematic { get; }

        public ObservableCollection<SelectionBuildingDetails> Buildings { get; } = new ObservableCollection<SelectionBuildingDetails>();

        /// <summary>
        /// Shows the schematic of the building; null collapses it.
        /// </summary>
        public SelectionBuildingDetails SelectedBuilding
        {
            get { return _selectedBuilding; }
            set
            {
                SetProperty(ref _selectedBuilding, value);
                BuildingSchematic.RefreshBuildingSchematic(value?.ID ?? 0);
            }
        }

        /// <summary>
        /// Opens the building schematics configuration for the selected building, then reloads.
        /// </summary>
        public ICommand ConfigureCommand { get; }

        private IDataStore DataStore { get; }

        private IMatrixFileSystem FileSystem { get; }

        private IDialogService DialogService { get; }

        /// <summary>
        /// Reads the buildings of the open system, by name.
        /// </summary>
        public void Load()
        {
            Buildings.Clear();
            Buildings.AddRange(SelectionBuildingDetails.CreateListFrom(DataStore.MatrixDb.BuildingDetailsGetList()).OrderBy(b => b.Description));
        }

        /// <summary>
        /// Gives the view back to the floor plan: no building stays selected and the schematic
        /// collapses.
        /// </summary>
        public void RemoveFocus()
        {
            SelectedBuilding = null;
            Load();
        }

        private void Configure()
        {
            DialogService.ConfigureBuildingSchematics(DataStore, DialogService, SelectedBuilding?.ID ?? 0, FileSystem);
            RemoveFocus();
        }
    }
}
