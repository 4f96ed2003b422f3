/*
 * Holds the floorplan display options while they are edited: icon zoom, three colors, the node,
 * device and network label modes, the navigation area mode and a chosen icon set. LoadCommand
 * fills the icon set list and copies the current values out of DataStore.MatrixData. SaveCommand
 * writes them back, copies the chosen set's files into the configuration system when its directory
 * exists, and persists everything. UnloadCommand empties the list and publishes
 * GraphicOptionsChangedEvent. Load must run before Save, or Save writes back the fields' default
 * values.
 */
using Matrix.Common;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Media;
using WpfColor = System.Windows.Media.Color;
using DrawingColor = System.Drawing.Color;
using ICommand = System.Windows.Input.ICommand;
using Interop = Matrix.Common.Interop;
using System.Drawing;
using System.Windows.Input;
using Prism.Mvvm;
using System.Collections.ObjectModel;

namespace Matrix.ConfigurationTool.ViewModels
{
    internal sealed class FloorplanOptionsViewModel : BindableBase
    {
        private int _zoomLevel;
        private IconSetViewModel _iconSet;
        private WpfColor _backgroundColor;
        private WpfColor _foregroundColor;
        private WpfColor _navigationAreaBorderColor;
        private NodeDisplay _nodeLabel;
        private DeviceDisplay _deviceLabel;
        private NetworkDisplay _networkLabel;
        private NavigationAreaDisplay _navigationAreaDisplay;

        /// <summary>
        /// Fixed when the object is built; Load only raises PropertyChanged for it so that bindings
        /// read it again.
        /// </summary>
        public bool IsOemAllowed { get; } = Brand.IsAppTypeAllowed(Interop.LdcSharedKernel.AppType.OemFloorAid);
        /// <summary>
        /// Load appends to this list without clearing it, so Unload must run between two loads to
        /// avoid duplicate entries.
        /// </summary>
        public ObservableCollection<IconSetViewModel> IconSets { get; } = new ObservableCollection<IconSetViewModel>();

        public FloorplanOptionsViewModel(IFileDialog dialogService, IDataStore dataStore, IMatrixFileSystem fileSystem, GraphicOptionsChangedEvent changedEvent)
        {
            DialogService = dialogService;
            DataStore = dataStore;
            FileSystem = fileSystem;
            ChangedEvent = changedEvent;

            LoadCommand = new DelegateCommand(Load);
            // Save's bool result is passed back through the cancel-command wrapper, and Save
            // always returns true.
            SaveCommand = new DelegateCancelCommand(Save);
            UnloadCommand = new DelegateCommand(Unload);

            SetForegroundColorCommand = new DelegateCommand(SetForegroundColor);
            SetBackgroundColorCommand = new DelegateCommand(SetBackgroundColor);
            SetNavigationAreaBorderColorCommand = new DelegateCommand(SetNavigationAreaBorderColor);
        }

        private IDataStore DataStore { get; }
        private IMatrixFileSystem FileSystem { get; }
        private IFileDialog DialogService { get; }
        private GraphicOptionsChangedEvent ChangedEvent { get; }

        public ICommand LoadCommand { get; }
        public ICommand UnloadCommand { get; }
        public ICommand SetForegroundColorCommand { get; }
        public ICommand SetBackgroundColorCommand { get; }
        public ICommand SetNavigationAreaBorderColorCommand { get; }
        public ICancelCommand SaveCommand { get; }

        public IconSetViewModel IconSet
        {
            get => _iconSet;
            set => SetProperty(ref _iconSet, value);
        }

        public int ZoomLevel
        {
            get => _zoomLevel;
            set => SetProperty(ref _zoomLevel, value);
        }

        public NodeDisplay NodeLabel
        {
            get => _nodeLabel;
            set => SetProperty(ref _nodeLabel, value);
        }

        public DeviceDisplay DeviceLabel
        {
            get => _deviceLabel;
            set => SetProperty(ref _deviceLabel, value);
        }

        public NetworkDisplay NetworkLabel
        {
            get => _networkLabel;
            set => SetProperty(ref _networkLabel, value);
        }

        public WpfColor BackgroundColor
        {
            get => _backgroundColor;
            set => SetProperty(ref _backgroundColor, value);
        }

        public WpfColor ForegroundColor
        {
            get => _foregroundColor;
            set => SetProperty(ref _foregroundColor, value);
        }

        public NavigationAreaDisplay NavigationAreaDisplay
        {
            get => _navigationAreaDisplay;
            set => SetProperty(ref _navigationAreaDisplay, value);
        }

        public WpfColor NavigationAreaBorderColor
        {
            get => _navigationAreaBorderColor;
            set => SetProperty(ref _navigationAreaBorderColor, value);
        }

        /// <summary>
        /// True only when the selected entry carries a directory that exists. The placeholder entry
        /// has a null IconSet, so the ?. gives null and the == true test gives false. The catch
        /// turns any exception into false, including the one raised when IconSet is still null
        /// before Load.
        /// </summary>
        private bool IsValidIconSetDirectory()
        {
            try
            {
                return IconSet.IconSet?.Exists == true;
            }
            catch
            {
                return false;
            }
        }

        private void LoadDefaultIconSets()
        {
            // The placeholder has a null directory and is selected by default at the end of this
            // method, so Save adds no icon files unless the user picks a real set.
            IconSets.Add(new IconSetViewModel(null, "<Current Icon Set>".Translate(10893)));

            FileSystem.Applications.IconSets.ForEach(iconSet =>
            {
                // The name shown is the directory's last path segment.
                IconSets.Add(new IconSetViewModel(iconSet, GetIconSetName(iconSet.Directory)));
            });

            IconSet = IconSets.FirstOrDefault();
        }

        private void LoadMatrixData()
        {
            ZoomLevel = DataStore.MatrixData.IconZoom;
            // Stored colors are converted with ToColor here and converted back with ToWin32 in
            // Save, so both directions must stay matched.
            BackgroundColor = DataStore.MatrixData.FloorplanBackgroundColor.ToColor();
            ForegroundColor = DataStore.MatrixData.FloorplanForegroundColor.ToColor();
            NavigationAreaBorderColor = DataStore.MatrixData.NavigationAreaBorderColor.ToColor();
            NetworkLabel = DataStore.MatrixData.IconNetworkDisplay;
            NodeLabel = DataStore.MatrixData.IconNodeDisplay;
            DeviceLabel = DataStore.MatrixData.IconDeviceDisplay;
            NavigationAreaDisplay = DataStore.MatrixData.NavigationAreaDisplay;
        }

        private void Load()
        {
            LoadDefaultIconSets();
            LoadMatrixData();
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsOemAllowed)));
        }

        private void Unload()
        {
            IconSets.Clear();
            // Listeners are notified on every unload, whether or not Save ran.
            ChangedEvent.Publish();
        }

        private bool Save(bool parameter)
        {
            // Only when a real, existing set is chosen are its DeviceIcons, Buttons and Labels
            // files added to the matching configuration-system folders. In every other case no
            // files are added and only the settings below are saved.
            if (IsValidIconSetDirectory())
            {
                FileSystem.ConfigurationSystem.DeviceIcons.AddFiles(IconSet.IconSet.DeviceIcons);
                FileSystem.ConfigurationSystem.Buttons.AddFiles(IconSet.IconSet.Buttons);
                FileSystem.ConfigurationSystem.Labels.AddFiles(IconSet.IconSet.Labels);
            }

            DataStore.MatrixData.IconZoom = ZoomLevel;
            DataStore.MatrixData.FloorplanBackgroundColor = BackgroundColor.ToWin32();
            DataStore.MatrixData.FloorplanForegroundColor = ForegroundColor.ToWin32();
            DataStore.MatrixData.NavigationAreaBorderColor = NavigationAreaBorderColor.ToWin32();
            DataStore.MatrixData.IconNetworkDisplay = NetworkLabel;
            DataStore.MatrixData.IconNodeDisplay = NodeLabel;
            DataStore.MatrixData.IconDeviceDisplay = DeviceLabel;
            DataStore.MatrixData.NavigationAreaDisplay = NavigationAreaDisplay;
            // Every field is assigned before this single SaveMatrixData call.
            DataStore.SaveMatrixData();

            return true;
        }

        /// <summary>
        /// Unlike the foreground and background pickers, a picked border color also switches
        /// NavigationAreaDisplay to Custom. A null result from the dialog leaves both properties
        /// unchanged.
        /// </summary>
        private void SetNavigationAreaBorderColor()
        {
            var color = DialogService.GetColor(NavigationAreaBorderColor.ToDrawingColor())?.ToColor();

            if (color != null)
            {
                NavigationAreaBorderColor = color.Value;
                NavigationAreaDisplay = NavigationAreaDisplay.Custom;
            }
        }

        /// <summary>
        /// Splits on the platform separator and takes the last element. For example, a path ending
        /// in folders "icons" and "Classic" gives "Classic". A path that ends with a separator
        /// gives an empty name.
        /// </summary>
        private static string GetIconSetName(string path)
        {
            var array = path.Split(Path.DirectorySeparatorChar);
            return array[array.Length - 1];
        }

        private void SetForegroundColor()
        {
            // When the dialog returns null, ?? assigns the current color again, and SetProperty
            // then raises no change.
            ForegroundColor = DialogService.GetColor(ForegroundColor.ToDrawingColor())?.ToColor() ?? ForegroundColor;
        }

        private void SetBackgroundColor()
        {
            BackgroundColor = DialogService.GetColor(BackgroundColor.ToDrawingColor())?.ToColor() ?? BackgroundColor;
        }
    }
}
