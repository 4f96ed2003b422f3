using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Honeywell.Ldc.Ui;
using Matrix.Common;
using Prism.Events;
using Prism.Mvvm;

namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    /// The main window's view model: the screen and system trees, the icons of the floor plans and
    /// the toolbar and context-menu commands. It reaches the drawing only through its Floorplan*
    /// events, which the window passes on to the floor-plan control.
    /// </summary>
    internal sealed class ConfigurationToolWindowViewModel : BindableBase
    {
        private const char Separator = '|';
        private const string IconTag = "Icon";
        private const string ScreenTag = "Screen";
        private const string DeviceTag = "Device";

        /// <summary>
        /// How far a pasted copy stands from its original, in plan units.
        /// </summary>
        private const double PasteOffset = 10;

        /// <summary>
        /// The zoom, in percent, that shows a device found through the system tree.
        /// </summary>
        private const double ShowDeviceZoomLevel = 200;

        private string _floorPlanVisibility = "Visible";
        private IEnumerable _selectedIcons = new object[0];
        private bool _isSimulatingEvents;
        private bool _isLoaded;
        private int _lineColor;
        private int _fillColor;

        public ConfigurationToolWindowViewModel(IDataStore dataStore, IMatrixFileSystem fileSystem, IHardwareKey hardwareKey, IDialogService dialogService, IEventAggregator eventAggregator, SystemFileLocator fileLocator, SystemSavingService savingService, GatewayImporter gatewayImporter)
        {
            DataStore = dataStore;
            FileSystem = fileSystem;
            HardwareKey = hardwareKey;
            DialogService = dialogService;
            FileLocator = fileLocator;

            ScreenTree = new FloorplanScreenTreeViewModel(dataStore, dialogService, this);
            SystemTree = new FloorplanSystemViewModel(dataStore, this, dialogService);
            SmokeControlSchematics = new SmokeControlSchematicsControlViewModel(dataStore, fileSystem, fileLocator, dialogService, ScreenTree);
            ResizeWindow = new IconResizeWindowViewModel(this);

            LoadCommand = new DelegateCommand(Load);
            ResizeCommand = new DelegateCommand(ShowResizeWindow);
            EditScreenCommand = new DelegateCommand<FloorplanScreenViewModel>(s => ScreenTree.EditScreen(s));
            // The home screen has no parent and is never deleted.
            DeleteScreenCommand = new DelegateCommand<FloorplanScreenViewModel>(s => ScreenTree.DeleteScreen(s), s => s?.Parent != null);
            // A building chosen in the schematics tree shows its schematic in place of the plan; with no
            // building chosen (a screen chosen, or the building configured) the plan is back.
            SmokeControlSchematics.PropertyChanged += (_, e) =>
            {
                if (e.PropertyName == nameof(SmokeControlSchematics.SelectedBuilding))
                {
                    FloorPlanVisibility = SmokeControlSchematics.SelectedBuilding != null ? "Collapsed" : "Visible";
                }
            };
            EditIconCommand = new DelegateCommand<FloorplanIconViewModel>(EditIcon);
            EditDeviceCommand = new DelegateCommand<FloorplanDeviceViewModel>(EditDevice);
            NavigateCommand = new DelegateCommand<int>(key => SelectScreen(ScreenTree.GetScreen(key)));
            ShowDeviceCommand = new DelegateCommand<FloorplanDeviceViewModel>(ShowDevice);
            LinkSmokeControlZoneToOperatonCommand = new DelegateCommand<FloorplanScreenViewModel>(LinkSmokeControlZoneToOperation);

            SetLineColorCommand = new DelegateCommand(() => PickColor(ref _lineColor, nameof(LineColor)));
            SetFillColorCommand = new DelegateCommand(() => PickColor(ref _fillColor, nameof(FillColor)));
            AddImageCommand = new DelegateCommand(AddImage);
            AddBackgroundCommand = new DelegateCommand(AddBackground);
            AddScreenCommand = new DelegateCommand(() => ScreenTree.AddScreen(ScreenTree.SelectedScreen ?? ScreenTree.Screens.First()));
            AddNavigationCommand = new DelegateCommand(() => PlaceIcon(DialogService.EditNavigationElement(DataStore, FileSystem, FileLocator, null, null)));
            AddPointCommand = new DelegateCommand(AddPoint);
            AddMacroButtonCommand = new DelegateCommand(() => PlaceIcon(DialogService.EditMacroButton(DataStore, FileSystem, FileLocator, null)));
            AddAudioButtonCommand = new DelegateCommand(() => PlaceIcon(DialogService.EditAudioButton(DataStore, FileSystem, FileLocator, null)));
            AddInformationLabelCommand = new DelegateCommand(() => EditInformationLabel(null));
            AddSmokeControlDeviceCommand = new DelegateCommand(() => PlaceIcon(DialogService.EditSmokeControlIcon(DataStore, FileLocator, GetDbScreen(ScreenTree.SelectedScreen).BuildingID, 0, true)));

            IconCreatedCommand = new DelegateCancelCommand<IconCreationParameters>(OnIconCreated);
            IconMovedCommand = new DelegateCommand<IconMoveParameters>(OnIconMoved);
            IconDeletedCommand = new DelegateCommand<FloorplanIconViewModel>(i => DeleteIcon(i, false));
            IconRestoredCommand = new DelegateCancelCommand<IconRestoredEventArgs>(OnIconRestored);
            IconsCutCommand = new DelegateCommand<IEnumerable>(items => SetCut(items, true));
            // Copying ends an earlier cut, as the clipboard now holds the copy.
            IconsCopiedCommand = new DelegateCommand<IEnumerable>(items => SetCut(items, false));
            IconsPastedCommand = new DelegateCommand<IEnumerable>(Paste);
            IconSelectedCommand = new DelegateCommand<IEnumerable>(items => SelectedIconList = items.OfType<FloorplanIconViewModel>().ToList());
            IconDoubleClickedCommand = EditIconCommand;

            ScreenTree.SelectedScreenChanging += (_, _) => SaveDrawing();
            ScreenTree.SelectedScreenChanged += (_, _) => LoadDrawing();
            ScreenTree.ScreenUpdated += (_, e) => ImportBackgroundDevices(e);
            savingService.PreviewDataSaveRequested += (_, _) => SaveDrawing();
            eventAggregator.GetEvent<DataReloadingEvent>().Subscribe(Unload);
            eventAggregator.GetEvent<DataReadyEvent>().Subscribe(Load);
            eventAggregator.GetEvent<ApplicationClosingEvent>().Subscribe(() => Exit?.Invoke(this, EventArgs.Empty));
        }

        public event EventHandler Exit;

        public event EventHandler FloorplanPostInitialize;

        public event EventHandler<IconZoomEventArgs> FloorplanIconZoomed;

        public event EventHandler<IconMoveEventArgs> FloorplanIconMoved;

        /// <summary>
        /// Asks the plan to be saved to the drawing file given.
        /// </summary>
        public event EventHandler<string> FloorplanSave;

        public event EventHandler<object> FloorplanIconSelect;

        public event EventHandler<string> FloorplanCreateImage;

        public event EventHandler FloorplanClearDrawingElements;

        public event EventHandler<double> FloorplanSetSelectedIconWidth;

        public IDataStore DataStore { get; }

        private IMatrixFileSystem FileSystem { get; }

        private IHardwareKey HardwareKey { get; }

        private IDialogService DialogService { get; }

        private SystemFileLocator FileLocator { get; }

        public FloorplanScreenTreeViewModel ScreenTree { get; }

        public FloorplanSystemViewModel SystemTree { get; }

        public SmokeControlSchematicsControlViewModel SmokeControlSchematics { get; }

        public IconResizeWindowViewModel ResizeWindow { get; }

        /// <summary>
        /// The filled element that the context menu links to a smoke-control operation.
        /// </summary>
        public Element SelectedElement { get; set; }

        public string FloorPlanVisibility
        {
            get => _floorPlanVisibility;
            set => SetProperty(ref _floorPlanVisibility, value);
        }

        /// <summary>
        /// The icons that the plan is to select, as after a paste.
        /// </summary>
        public IEnumerable SelectedIcons
        {
            get => _selectedIcons;
            set => SetProperty(ref _selectedIcons, value);
        }

        /// <summary>
        /// The line and fill colours of the plan's selection and of new drawings; kept as Win32
        /// values, so the class holds no WPF type.
        /// </summary>
        public Color LineColor
        {
            get => _lineColor.ToColor();
            set => SetProperty(ref _lineColor, value.ToWin32());
        }

        public Color FillColor
        {
            get => _fillColor.ToColor();
            set => SetProperty(ref _fillColor, value.ToWin32());
        }

        /// <summary>
        /// Shows a sample event on every icon.
        /// </summary>
        public bool IsSimulatingEvents
        {
            get => _isSimulatingEvents;
            set
            {
                if (SetProperty(ref _isSimulatingEvents, value))
                {
                    ScreenTree.Icons.ForEach(i => i.IsSimulatingEvent = value);
                }
            }
        }

        /// <summary>
        /// The icons selected on the plan, as it last reported them.
        /// </summary>
        private IReadOnlyList<FloorplanIconViewModel> SelectedIconList { get; set; } = new FloorplanIconViewModel[0];

        public ICommand LoadCommand { get; }
        public ICommand ResizeCommand { get; }
        public ICommand EditScreenCommand { get; }
        public ICommand DeleteScreenCommand { get; }
        public ICommand EditIconCommand { get; }
        public ICommand EditDeviceCommand { get; }
        public ICommand NavigateCommand { get; }
        public ICommand ShowDeviceCommand { get; }
        public ICommand LinkSmokeControlZoneToOperatonCommand { get; }
        public ICommand SetLineColorCommand { get; }
        public ICommand SetFillColorCommand { get; }
        public ICommand AddImageCommand { get; }
        public ICommand AddBackgroundCommand { get; }
        public ICommand AddScreenCommand { get; }
        public ICommand AddNavigationCommand { get; }
        public ICommand AddPointCommand { get; }
        public ICommand AddMacroButtonCommand { get; }
        public ICommand AddAudioButtonCommand { get; }
        public ICommand AddInformationLabelCommand { get; }
        public ICommand AddSmokeControlDeviceCommand { get; }
        public ICancelCommand IconCreatedCommand { get; }
        public ICommand IconMovedCommand { get; }
        public ICommand IconDeletedCommand { get; }
        public ICancelCommand IconRestoredCommand { get; }
        public ICommand IconsCutCommand { get; }
        public ICommand IconsCopiedCommand { get; }
        public ICommand IconsPastedCommand { get; }
        public ICommand IconSelectedCommand { get; }
        public ICommand IconDoubleClickedCommand { get; }

        public ScreenPropertiesEditorResult AddScreen(FloorplanScreenViewModel parent, bool batchInsert)
        {
            return DialogService.AddScreen(DataStore, HardwareKey, FileLocator, parent.Id, GetDbScreen(parent).BuildingID, parent.Name, batchInsert) ?? ScreenPropertiesEditorResult.NotSaved;
        }

        public ScreenPropertiesEditorResult EditScreen(FloorplanScreenViewModel screen)
        {
            var dbScreen = GetDbScreen(screen);
            return DialogService.EditScreen(DataStore, HardwareKey, FileLocator, dbScreen.ParentKey, dbScreen.BuildingID, screen.Parent?.Name, dbScreen) ?? ScreenPropertiesEditorResult.NotSaved;
        }

        /// <summary>
        /// Shows an icon placement on its screen; nothing when the screen or the icon is unknown.
        /// </summary>
        public FloorplanIconViewModel CreateIcon(DbIconScreen iconScreen)
        {
            var screen = ScreenTree.GetScreen(iconScreen.ScreenKey);
            var dbIcon = new DbIcon();

            if (screen == null || !DataStore.MatrixDb.GetIcon(ref dbIcon, iconScreen.IconKey))
            {
                return null;
            }

            return AddIcon(screen, NewIcon(dbIcon, iconScreen));
        }

        /// <summary>
        /// Takes the icon off its screen. The icon record goes with its last placement unless it is
        /// a point's, which stays so that the point can be placed again (or the delete undone);
        /// forceDelete removes a point's unplaced icon too.
        /// </summary>
        public void DeleteIcon(FloorplanIconViewModel icon, bool forceDelete)
        {
            if (icon == null)
            {
                return;
            }

            var db = DataStore.MatrixDb;

            if (icon.Screen != null)
            {
                var iconScreen = new DbIconScreen();

                if (db.GetIconScreen(ref iconScreen, icon.Id, icon.Screen.Id))
                {
                    db.DeleteIconScreen(ref iconScreen);
                }
            }

            RemoveIcon(icon);

            using (var placements = db.GetIconScreenListByIcon(icon.Id))
            {
                if (placements.Count > 0 || (!forceDelete && icon is FloorplanDeviceIconViewModel))
                {
                    return;
                }
            }

            using (var deviceIcons = db.GetDeviceIconListByIcon(icon.Id))
            {
                foreach (var deviceIcon in deviceIcons.ToList())
                {
                    var record = deviceIcon;
                    db.DeleteDeviceIcon(ref record);
                }
            }

            var dbIcon = new DbIcon();

            if (db.GetIcon(ref dbIcon, icon.Id))
            {
                db.DeleteIcon(ref dbIcon);
            }
        }

        // Dragged and deleted items are written as "Tag|key...", read back by OnIconCreated and OnIconRestored.
        public string SerializeIcon(FloorplanIconViewModel icon) => Join(IconTag, icon.Id.ToString(CultureInfo.InvariantCulture));

        public string SerializeScreen(FloorplanScreenViewModel screen) => Join(ScreenTag, screen.Id.ToString(CultureInfo.InvariantCulture));

        public string SerializeDevice(FloorplanDeviceViewModel device) => Join(DeviceTag, device.Node.Network.Id.ToString(CultureInfo.InvariantCulture), device.Node.Address, device.Address);

        /// <summary>
        /// The path of a background of the system, or null when it has none by that name.
        /// </summary>
        public string GetBackgroundFilePath(string fileName) => FileLocator.GetFile(fileName, d => d.Backgrounds);

        public void SetDragDropSize(double size)
        {
            DataStore.ConfigurationData.DragDropSize = size;
        }

        public void SetSelectedIconWidth(int width)
        {
            FloorplanSetSelectedIconWidth?.Invoke(this, width);
        }

        private static string Join(params string[] parts) => string.Join(Separator.ToString(), parts);

        private void Load()
        {
            ScreenTree.Load();
            SystemTree.Load();

            using (var iconScreens = DataStore.MatrixDb.GetIconScreenList())
            {
                iconScreens.ToList().ForEach(x => CreateIcon(x));
            }

            _isLoaded = true;
            SelectScreen(ScreenTree.Screens.FirstOrDefault());
            FloorplanPostInitialize?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Drops the trees before another system is loaded; the plan is not saved into it.
        /// </summary>
        private void Unload()
        {
            _isLoaded = false;
            ScreenTree.SelectedScreen = null;
            ScreenTree.Screens.Clear();
            SystemTree.Unload();
        }

        private void SelectScreen(FloorplanScreenViewModel screen)
        {
            if (screen != null)
            {
                screen.IsSelected = true;
            }
        }

        private string GetDrawingFilePath(FloorplanScreenViewModel screen)
        {
            return FileSystem.ConfigurationSystem.BackgroundObjects.GetFilePath(string.Format(CultureInfo.InvariantCulture, "screen{0}.draw", screen.Id));
        }

        private void SaveDrawing()
        {
            if (_isLoaded && ScreenTree.SelectedScreen != null)
            {
                FloorplanSave?.Invoke(this, GetDrawingFilePath(ScreenTree.SelectedScreen));
            }
        }

        /// <summary>
        /// Replaces the drawing on the plan with the selected screen's; its icons come with the
        /// screen's icon collection.
        /// </summary>
        private void LoadDrawing()
        {
            FloorplanClearDrawingElements?.Invoke(this, EventArgs.Empty);

            if (ScreenTree.SelectedScreen != null)
            {
                var drawingFile = GetDrawingFilePath(ScreenTree.SelectedScreen);

                if (FileSystem.FileExists(drawingFile))
                {
                    FloorplanCreateImage?.Invoke(this, drawingFile);
                }
            }
        }

        private DbScreen GetDbScreen(FloorplanScreenViewModel screen)
        {
            DataStore.MatrixDb.GetScreen(out DbScreen dbScreen, screen?.Id ?? DbScreen.HomeScreenId);
            return dbScreen;
        }

        /// <summary>
        /// Points are told by their device, navigation elements by the screen they open and
        /// smoke-control icons by their operation; the rest are buttons and labels.
        /// </summary>
        private FloorplanIconViewModel NewIcon(DbIcon icon, DbIconScreen iconScreen)
        {
            using (var deviceIcons = DataStore.MatrixDb.GetDeviceIconListByIcon(icon.IconKey))
            {
                if (deviceIcons.Count > 0)
                {
                    var deviceIcon = deviceIcons.First();
                    var device = SystemTree.GetDevice(deviceIcon.NetworkNum, deviceIcon.NodeAddress, deviceIcon.PointAddress);
                    return new FloorplanDeviceIconViewModel(icon, iconScreen, FileLocator.GetIconFile(icon.IconPath, d => d.DeviceIcons), device);
                }
            }

            if (icon.ScreenKey > 0)
            {
                return new FloorplanNavigationIconViewModel(icon, iconScreen, FileLocator.GetIconFile(icon.IconPath, d => d.Buttons), DataStore.MatrixData.FloorplanForegroundColor);
            }

            if (icon.SmokeControlOperationId > 0)
            {
                return new FloorplanSmokeControlIconViewModel(icon, iconScreen, FileLocator.GetIconFile(icon.IconPath, d => d.Buttons));
            }

            var isButton = icon.MacroKey > 0 || icon.AudioGroupKey > 0;
            return new FloorplanIconViewModel(icon, iconScreen, FileLocator.GetIconFile(icon.IconPath, d => isButton ? d.Buttons : d.Labels));
        }

        private FloorplanIconViewModel AddIcon(FloorplanScreenViewModel screen, FloorplanIconViewModel icon)
        {
            icon.Screen = screen;
            icon.IsSimulatingEvent = IsSimulatingEvents;
            screen.Icons.Add(icon);

            if (icon is FloorplanDeviceIconViewModel deviceIcon && deviceIcon.Device != null)
            {
                deviceIcon.Device.Icons.Add(deviceIcon);
                SystemTree.UpdateDeviceIsVisible(deviceIcon.Device);
            }

            return icon;
        }

        /// <summary>
        /// Takes the icon's view model off its screen and its device; the records stay.
        /// </summary>
        private void RemoveIcon(FloorplanIconViewModel icon)
        {
            icon.Screen?.Icons.Remove(icon);
            icon.Screen = null;

            if (icon is FloorplanDeviceIconViewModel deviceIcon && deviceIcon.Device != null)
            {
                deviceIcon.Device.Icons.Remove(deviceIcon);
                SystemTree.UpdateDeviceIsVisible(deviceIcon.Device);
            }
        }

        /// <summary>
        /// Rebuilds every view model of an icon from its records, after it was edited.
        /// </summary>
        private void ReloadIcon(int iconKey)
        {
            ScreenTree.Icons.Where(i => i.Id == iconKey).ToList().ForEach(RemoveIcon);

            using (var iconScreens = DataStore.MatrixDb.GetIconScreenListByIcon(iconKey))
            {
                iconScreens.ToList().ForEach(x => CreateIcon(x));
            }
        }

        /// <summary>
        /// Places an icon on a screen once; an empty rectangle leaves it unpositioned, for the user to
        /// place. Returns null when the screen shows the icon already.
        /// </summary>
        private FloorplanIconViewModel PlaceIcon(FloorplanScreenViewModel screen, int iconKey, Rect rectangle)
        {
            var iconScreen = new DbIconScreen();

            if (DataStore.MatrixDb.GetIconScreen(ref iconScreen, iconKey, screen.Id))
            {
                return null;
            }

            if (rectangle.IsEmpty)
            {
                rectangle = new Rect();
            }

            DataStore.MatrixDb.NewIconScreen(ref iconScreen, iconKey, screen.Id, rectangle.Height, rectangle.Width, rectangle.Top, rectangle.Left);
            return CreateIcon(iconScreen);
        }

        /// <summary>
        /// Places the icon that a toolbar dialog saved (null when it was cancelled) on the selected
        /// screen.
        /// </summary>
        private void PlaceIcon(int? iconKey)
        {
            if (iconKey != null && ScreenTree.SelectedScreen != null)
            {
                PlaceIcon(ScreenTree.SelectedScreen, iconKey.Value, Rect.Empty);
            }
        }

        /// <summary>
        /// Places a point with its icon, made from its type's default icon when it has none yet. A
        /// point already on the screen is moved to where it was dropped.
        /// </summary>
        private void PlaceDevice(FloorplanScreenViewModel screen, FloorplanDeviceViewModel device, Rect rectangle)
        {
            var placed = device.Icons.FirstOrDefault(i => i.Screen == screen);

            if (placed != null)
            {
                FloorplanIconMoved?.Invoke(this, new IconMoveEventArgs(placed, rectangle));
                return;
            }

            var db = DataStore.MatrixDb;
            int iconKey;

            using (var deviceIcons = db.GetDeviceIconListByDevice(device.Node.Network.Id, device.Node.Address, device.Address))
            {
                iconKey = deviceIcons.Select(d => d.IconKey).FirstOrDefault();
            }

            if (iconKey == 0)
            {
                var defaultIcon = new DbDefaultDeviceIcon();
                db.GetDefaultDeviceIcon(ref defaultIcon, device.DeviceType);
                var icon = new DbIcon();
                db.NewIcon(ref icon, defaultIcon.IconPath ?? DbIcon.UnknownIcon, device.Description, 0, 0, 0, 0, 0, 0);
                var deviceIcon = new DbDeviceIcon();
                db.NewDeviceIcon(ref deviceIcon, icon.IconKey, device.Node.Network.Id, device.Node.Address, device.Address);
                iconKey = icon.IconKey;
            }

            PlaceIcon(screen, iconKey, rectangle);
        }

        /// <summary>
        /// An item dropped on the plan (a point, a screen or an icon) is placed on the selected
        /// screen. The host's own icon is always refused: the placed icon comes through the screen's
        /// icon collection.
        /// </summary>
        private bool OnIconCreated(IconCreationParameters parameters, bool _)
        {
            var screen = ScreenTree.SelectedScreen;
            var parts = parameters.UserData?.Split(Separator) ?? new string[0];

            if (screen == null || parts.Length < 2 || !int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out int key))
            {
                return false;
            }

            switch (parts[0])
            {
                case DeviceTag when parts.Length == 4:
                    var device = SystemTree.GetDevice(key, parts[2], parts[3]);

                    if (device != null)
                    {
                        PlaceDevice(screen, device, parameters.Rectangle);
                    }

                    break;
                case ScreenTag:
                    var target = ScreenTree.GetScreen(key);

                    if (target != null && target != screen)
                    {
                        var icon = new DbIcon();
                        DataStore.MatrixDb.NewIcon(ref icon, string.Empty, target.Name, 0, target.Id, 0, 0, 0, 0);
                        PlaceIcon(screen, icon.IconKey, parameters.Rectangle);
                    }

                    break;
                case IconTag:
                    PlaceIcon(screen, key, parameters.Rectangle);
                    break;
            }

            return false;
        }

        /// <summary>
        /// Brings back a deleted icon (undo) on the selected screen while its record exists; the
        /// restore is refused otherwise.
        /// </summary>
        private bool OnIconRestored(IconRestoredEventArgs e, bool _)
        {
            var screen = ScreenTree.SelectedScreen;
            var parts = e.Data?.Split(Separator) ?? new string[0];
            var dbIcon = new DbIcon();
            var iconScreen = new DbIconScreen();

            if (screen == null || parts.Length != 2 || parts[0] != IconTag
                || !int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out int key)
                || !DataStore.MatrixDb.GetIcon(ref dbIcon, key)
                || DataStore.MatrixDb.GetIconScreen(ref iconScreen, key, screen.Id))
            {
                return false;
            }

            // The plan reports the restored icon's position once the icon is bound again.
            DataStore.MatrixDb.NewIconScreen(ref iconScreen, key, screen.Id, 0, 0, 0, 0);
            var icon = NewIcon(dbIcon, iconScreen);
            icon.RestoreId = e.RestoreId;
            AddIcon(screen, icon);
            return true;
        }

        private void OnIconMoved(IconMoveParameters parameters)
        {
            var iconScreen = new DbIconScreen();

            if (!(parameters.Data is FloorplanIconViewModel icon) || icon.Screen == null
                || !DataStore.MatrixDb.GetIconScreen(ref iconScreen, icon.Id, icon.Screen.Id))
            {
                return;
            }

            icon.Left = iconScreen.Left = parameters.Rectangle.Left;
            icon.Top = iconScreen.Top = parameters.Rectangle.Top;
            icon.Width = iconScreen.Width = parameters.Rectangle.Width;
            icon.Height = iconScreen.Height = parameters.Rectangle.Height;
            DataStore.MatrixDb.WriteIconScreen(ref iconScreen);
        }

        /// <summary>
        /// Marks the cut icons; every other icon loses an earlier cut mark.
        /// </summary>
        private void SetCut(IEnumerable items, bool isCut)
        {
            var cut = new HashSet<FloorplanIconViewModel>(items.OfType<FloorplanIconViewModel>());
            ScreenTree.Icons.ForEach(i => i.IsCut = isCut && cut.Contains(i));
        }

        /// <summary>
        /// Cut icons move to the selected screen; copies are new icons beside their originals, but a
        /// point's copy is its own icon placed once more. The pasted icons end up selected.
        /// </summary>
        private void Paste(IEnumerable items)
        {
            var screen = ScreenTree.SelectedScreen;

            if (screen == null)
            {
                return;
            }

            SelectedIcons = items.OfType<FloorplanIconViewModel>().ToList().Select(i => i.IsCut ? MoveIcon(i, screen) : CopyIcon(i, screen)).Where(i => i != null).ToList();
        }

        private FloorplanIconViewModel MoveIcon(FloorplanIconViewModel icon, FloorplanScreenViewModel screen)
        {
            var iconScreen = new DbIconScreen();
            icon.IsCut = false;

            if (icon.Screen == screen || icon.Screen == null || !DataStore.MatrixDb.GetIconScreen(ref iconScreen, icon.Id, icon.Screen.Id))
            {
                return icon.Screen == screen ? icon : null;
            }

            // A screen shows an icon once, so moving onto a screen that has it already is refused.
            var existing = new DbIconScreen();

            if (DataStore.MatrixDb.GetIconScreen(ref existing, icon.Id, screen.Id))
            {
                return null;
            }

            DataStore.MatrixDb.MoveIconScreen(ref iconScreen, screen.Id);
            icon.Screen.Icons.Remove(icon);
            icon.Screen = screen;
            screen.Icons.Add(icon);
            return icon;
        }

        private FloorplanIconViewModel CopyIcon(FloorplanIconViewModel icon, FloorplanScreenViewModel screen)
        {
            var dbIcon = new DbIcon();

            if (!DataStore.MatrixDb.GetIcon(ref dbIcon, icon.Id))
            {
                return null;
            }

            if (!(icon is FloorplanDeviceIconViewModel))
            {
                var source = dbIcon;
                DataStore.MatrixDb.NewIcon(ref dbIcon, source.IconPath, source.Caption, source.ChemicalKey, source.ScreenKey, source.MacroKey, source.AudioGroupKey, source.SmokeControlOperationId, source.ScreenPropertyScreenKey);
            }

            return PlaceIcon(screen, dbIcon.IconKey, new Rect(icon.Left + PasteOffset, icon.Top + PasteOffset, icon.Width, icon.Height));
        }

        private void ShowResizeWindow()
        {
            // The width is set before showing, so it is not taken as a resize.
            ResizeWindow.Value = (int)(SelectedIconList.FirstOrDefault()?.Width ?? ResizeWindow.Value);
            ResizeWindow.IsVisible = true;
        }

        /// <summary>
        /// Lets the user pick a colour, starting from the current one; nothing changes on cancel.
        /// </summary>
        private void PickColor(ref int color, string propertyName)
        {
            var picked = DialogService.GetColor(System.Drawing.ColorTranslator.FromWin32(color));

            if (picked != null)
            {
                SetProperty(ref color, picked.Value, propertyName);
            }
        }

        private void AddImage()
        {
            var file = DialogService.GetImageFile();

            if (file != null)
            {
                FloorplanCreateImage?.Invoke(this, file.Path);
            }
        }

        private void AddBackground()
        {
            var screen = ScreenTree.SelectedScreen;
            var file = screen == null ? null : DialogService.GetBackgroundFile(null);

            if (file == null)
            {
                return;
            }

            file.VerifyExistence();
            var dbScreen = GetDbScreen(screen);
            dbScreen.BackgroundImage = file.Name;
            DataStore.MatrixDb.WriteScreen(ref dbScreen);
            screen.BackgroundImage = GetBackgroundFilePath(file.Name);
        }

        /// <summary>
        /// Offers the devices found on a screen's new background for import and shows the icons of
        /// those imported (placed or moved onto the screen); the matches are released afterwards.
        /// </summary>
        private void ImportBackgroundDevices(FloorplanScreenUpdatedEventArgs e)
        {
            var matches = e.Icons?.ToList() ?? new List<ExtractMatch>();
            var result = matches.Count == 0 ? null : DialogService.ImportBackgroundDevices(DataStore, matches.Select(BackgroundPoint.FromMatch).ToList(), GetDbScreen(e.Screen));

            if (result?.Saved == true)
            {
                foreach (var point in result.ImportedPoints)
                {
                    using (var deviceIcons = DataStore.MatrixDb.GetDeviceIconListByDevice(point.Network.Value.Value, point.Node.Value.Address, point.DeviceAddress))
                    {
                        deviceIcons.Select(d => d.IconKey).ToList().ForEach(ReloadIcon);
                    }
                }
            }

            matches.ForEach(m => m.Dispose());
        }

        /// <summary>
        /// Adds a point through the device dialog and places it on the selected screen.
        /// </summary>
        private void AddPoint()
        {
            var result = DialogService.EditDevice(DataStore, FileSystem, FileLocator, DeviceEditMode.Icon, null);
            var dbDevice = new DbDevice();

            if (result == null || !DataStore.MatrixDb.GetDevice(ref dbDevice, result.Network, result.Node, result.Address))
            {
                return;
            }

            var device = SystemTree.UpdateDevice(dbDevice);

            if (ScreenTree.SelectedScreen != null)
            {
                PlaceDevice(ScreenTree.SelectedScreen, device, Rect.Empty);
            }
        }

        private void EditDevice(FloorplanDeviceViewModel device)
        {
            var dbDevice = new DbDevice();

            if (device == null || !DataStore.MatrixDb.GetDevice(ref dbDevice, device.Node.Network.Id, device.Node.Address, device.Address)
                || DialogService.EditDevice(DataStore, FileSystem, FileLocator, DeviceEditMode.Icon, dbDevice) == null)
            {
                return;
            }

            DataStore.MatrixDb.GetDevice(ref dbDevice, device.Node.Network.Id, device.Node.Address, device.Address);
            SystemTree.UpdateDevice(dbDevice);
            device.Icons.Select(i => i.Id).Distinct().ToList().ForEach(ReloadIcon);
        }

        /// <summary>
        /// Opens the editor that fits the icon; a point opens the device editor.
        /// </summary>
        private void EditIcon(FloorplanIconViewModel icon)
        {
            var dbIcon = new DbIcon();

            if (icon is FloorplanDeviceIconViewModel deviceIcon)
            {
                EditDevice(deviceIcon.Device);
                return;
            }

            if (icon?.Screen == null || !DataStore.MatrixDb.GetIcon(ref dbIcon, icon.Id))
            {
                return;
            }

            if (icon is FloorplanNavigationIconViewModel)
            {
                Reload(DialogService.EditNavigationElement(DataStore, FileSystem, FileLocator, dbIcon, null));
            }
            else if (icon is FloorplanSmokeControlIconViewModel)
            {
                Reload(DialogService.EditSmokeControlIcon(DataStore, FileLocator, GetDbScreen(icon.Screen).BuildingID, 0, false, dbIcon));
            }
            else if (dbIcon.MacroKey > 0)
            {
                Reload(DialogService.EditMacroButton(DataStore, FileSystem, FileLocator, dbIcon));
            }
            else if (dbIcon.AudioGroupKey > 0)
            {
                Reload(DialogService.EditAudioButton(DataStore, FileSystem, FileLocator, dbIcon));
            }
            else
            {
                EditInformationLabel(dbIcon);
            }
        }

        private void Reload(int? iconKey)
        {
            if (iconKey != null)
            {
                ReloadIcon(iconKey.Value);
            }
        }

        /// <summary>
        /// The label editor removes the label from the screens unticked; it is placed here on the
        /// screens ticked that do not show it yet.
        /// </summary>
        private void EditInformationLabel(DbIcon? icon)
        {
            var screen = ScreenTree.SelectedScreen;
            var result = screen == null ? null : DialogService.EditInformationLabel(DataStore.MatrixDb, FileSystem, FileLocator, icon, screen.Id);

            if (result == null)
            {
                return;
            }

            foreach (var screenKey in result.Screens)
            {
                var iconScreen = new DbIconScreen();

                if (!DataStore.MatrixDb.GetIconScreen(ref iconScreen, result.IconId, screenKey))
                {
                    DataStore.MatrixDb.NewIconScreen(ref iconScreen, result.IconId, screenKey, 0, 0, 0, 0);
                }
            }

            ReloadIcon(result.IconId);
        }

        /// <summary>
        /// Opens the screen of the point's first icon and zooms to the icon.
        /// </summary>
        private void ShowDevice(FloorplanDeviceViewModel device)
        {
            var icon = device?.Icons.FirstOrDefault(i => i.Screen != null);

            if (icon == null)
            {
                return;
            }

            SelectScreen(icon.Screen);
            FloorplanIconSelect?.Invoke(this, icon);
            FloorplanIconZoomed?.Invoke(this, new IconZoomEventArgs(icon, ShowDeviceZoomLevel));
        }

        private void LinkSmokeControlZoneToOperation(FloorplanScreenViewModel screen)
        {
            if (screen != null && SelectedElement != null)
            {
                DialogService.EditLinkToOperation(DataStore, screen.Id, SelectedElement.ObjectId, SelectedElement.FillColor, (int)SelectedElement.HatchStyle);
            }
        }
    }
}
