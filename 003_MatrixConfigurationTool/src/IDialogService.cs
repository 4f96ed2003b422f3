namespace Matrix.ConfigurationTool
{
    using System.Collections.Generic;

    using Matrix.Common;
    using Matrix.ConfigurationTool.ViewModels;

    using Prism.Events;

    /// <summary>
    /// Service which opens various dialogs of the configuration tool.
    /// </summary>
    internal interface IDialogService : IFileDialog, ITextInputDialog, IPromptDialog, IMessageDialog, IProgressDialog
    {
        /// <summary>
        /// Gets the system file locator.
        /// </summary>
        SystemFileLocator FileLocator { get; }

        /// <summary>
        /// Opens the dialog that lets the user locate the database.
        /// </summary>
        /// <param name="fileSystem">File system object.</param>
        /// <returns>The path to the database or null.</returns>
        string LocateDatabase(IMatrixFileSystem fileSystem);

        /// <summary>
        /// Opens the dialog which lets the user import a system file from either a network share or local disk.
        /// </summary>
        /// <param name="fileSystem">File system object.</param>
        /// <param name="localImporter">Local system importer that imports local system files.</param>
        /// <param name="remoteImporter">Remote system importer that performs IO over the network.</param>
        /// <returns>Path to the system file that the user imported (or null).</returns>
        string GetSystem(IMatrixFileSystem fileSystem, LocalSystemImporter localImporter, RemoteSystemImporter remoteImporter);

        /// <summary>
        /// Opens the window that lets the user log in a user.
        /// </summary>
        /// <param name="matrixDb">Database.</param>
        /// <returns>The selected user's user Id or null.</returns>
        int? OpenLogin(IMatrixDB matrixDb);

        /// <summary>
        /// Asks the user whether the changes should be saved.
        /// </summary>
        /// <param name="eventAggregator">Event aggregator.</param>
        /// <param name="isSystemDb">Whether this is a system database.</param>
        /// <returns>Outcome of the dialog.</returns>
        bool? AskForSaveChanges(IEventAggregator eventAggregator, bool isSystemDb);

        /// <summary>
        /// Opens the window that lets the user migrate a node between two systems which contain each other's nodes.
        /// </summary>
        /// <param name="matrixDb">Database object, where everything is currently stored.</param>
        /// <param name="node">The node to migrate.</param>
        /// <returns>Details about the migration.</returns>
        NodeMigration MigrateNode(IMatrixDB matrixDb, DbNode node);

        /// <summary>
        /// Opens the window that let's the user migrate devices of unspecified type.
        /// </summary>
        /// <param name="matrixDb">Database object, where everything is currently stored.</param>
        /// <param name="unmigratedDevices">Sequence of unmigrated devices.</param>
        void EditUnmigratedDevices(IMatrixDB matrixDb, IEnumerable<DbDevice> unmigratedDevices);

        /// <summary>
        /// Opens the screen properties window and lets the user either add or edit a screen.
        /// </summary>
        /// <param name="dataStore">Source of data where device types, icons, and other information is obtained from.</param>
        /// <param name="hardwareKey">Authorization key that grants or denies access to particular hardware/functionality.</param>
        /// <param name="fileLocator">Constructs file paths for icon files.</param>
        /// <param name="parentId">Parent node to add the screen to, for edit the current parent node.</param>
        /// <param name="buildingId">Building of the screen.</param>
        /// <param name="parentName">Name of the parent node.</param>
        /// <param name="isAddingMultiple">If true, allow to add multiple screens with the "Add and another screen" button.</param>
        /// <returns>The properties the user set/selected in the dialog box or null, if the user pressed cancel.</returns>
        ScreenPropertiesEditorResult AddScreen(IDataStore dataStore, IHardwareKey hardwareKey, SystemFileLocator fileLocator, int parentId, int buildingId, string parentName, bool isAddingMultiple);

        /// <summary>
        /// The Screen Delta object returned. Null mean the dialog was cancelled and no changes made.
        /// </summary>
        /// <param name="dataStore">Source of data where device types, icons, and other information is obtained from.</param>
        /// <param name="hardwareKey">Authorization key that grants or denies access to particular hardware/functionality.</param>
        /// <param name="fileLocator">Constructs file paths for icon files.</param>
        /// <param name="parentId">Parent node of the screen.</param>
        /// <param name="buildingId">Building of the screen.</param>
        /// <param name="parentName">Name of the parent node.</param>
        /// <param name="currentScreen">Screen of the screen to edit.</param>
        /// <returns>The properties the user set/selected in the dialog box or null, if the user pressed cancel.</returns>
        ScreenPropertiesEditorResult EditScreen(IDataStore dataStore, IHardwareKey hardwareKey, SystemFileLocator fileLocator, int parentId, int buildingId, string parentName, DbScreen currentScreen);

        /// <summary>
        /// Opens the dialog used to create and modify information labels.
        /// </summary>
        /// <param name="matrixDb">Database object, where everything is currently stored.</param>
        /// <param name="fileSystem">File system object.</param>
        /// <param name="fileLocator">System file locator.</param>
        /// <param name="icon">Icon of the label to edit or null.</param>
        /// <param name="screenKey">Screen key of the screen the label belongs to.</param>
        /// <returns>The resulting model (or null if cancel was pressed).</returns>
        InformationLabelEditorResult EditInformationLabel(IMatrixDB matrixDb, IMatrixFileSystem fileSystem, SystemFileLocator fileLocator, DbIcon? icon, int screenKey);

        /// <summary>
        /// Opens the dialog used to create and edit a device.
        /// </summary>
        /// <param name="dataStore">Source of data where device types, icons, and other information is obtained from.</param>
        /// <param name="fileSystem">Abstraction over tiles.</param>
        /// <param name="fileLocator">Locates .ICO and animation XML files.</param>
        /// <param name="editMode">Whether this is device or building device dialog.</param>
        /// <param name="device">Device to edit or null.</param>
        /// <returns>Outcome of device editing.</returns>
        DeviceIconEditResult EditDevice(IDataStore dataStore, IMatrixFileSystem fileSystem, SystemFileLocator fileLocator, DeviceEditMode editMode, DbDevice? device);

        /// <summary>
        /// Show the options for the specified macro option and let the user edit them.
        /// </summary>
        /// <param name="macroOption">View model of the macro option.</param>
        /// <returns>True if lets to save changes (keep current model). False otherwise (revert model).</returns>
        bool ShowMacroOptionProperties(MacroOptionViewModel macroOption);

        /// <summary>
        /// Lets the user edit the macro button properties, including the icon.
        /// </summary>
        /// <param name="dataStore">Source of data where device types, icons, and other information is obtained from.</param>
        /// <param name="fileSystem">Abstraction over tiles.</param>
        /// <param name="fileLocator">Locates .ICO and animation XML files.</param>
        /// <param name="icon">Current icon or null.</param>
        /// <returns>New icon key or null.</returns>
        int? EditMacroButton(IDataStore dataStore, IMatrixFileSystem fileSystem, SystemFileLocator fileLocator, DbIcon? icon);

        /// <summary>
        /// Lets the user edit the Audio button properties, including the icon.
        /// </summary>
        /// <param name="dataStore">Source of data where device types, icons, and other information is obtained from.</param>
        /// <param name="fileSystem">Abstraction over tiles.</param>
        /// <param name="fileLocator">Locates .ICO and animation XML files.</param>
        /// <param name="icon">Current icon or null.</param>
        /// <returns>New icon key or null.</returns>
        int? EditAudioButton(IDataStore dataStore, IMatrixFileSystem fileSystem, SystemFileLocator fileLocator, DbIcon? icon)
;

        /// <summary>
        /// Lets the user edit the Device properties, including the icon.
        /// </summary>
        /// <param name="dataStore">Source of data where device types, icons, and other information is obtained from.</param>
        /// <param name="screenID">the screen id.</param>
        /// <param name="ObjectID">the objectID.</param>
        /// <param name="color">Light colour.</param>
        /// <param name="pattern">Light pattern.</param>
        /// <returns>Link to Operation ID.</returns>
        int? EditLinkToOperation(IDataStore dataStore, int screenID, int ObjectID, int color, int pattern);

        /// <summary>
        /// Lets the user select a screen from the screen tree.
        /// </summary>
        /// <param name="matrixDb">Database object, where everything is currently stored.</param>
        /// <returns>Selected screen or null.</returns>
        DbScreen? GetScreen(IMatrixDB matrixDb);

        /// <summary>
        /// Imports the background devices to the specified screen.
        /// </summary>
        /// <param name="dataStore">Source of data where device types, icons, and other information is obtained from.</param>
        /// <param name="floorplanExtractedPoints">The floorplan extracted points.</param>
        /// <param name="screen">Screen to import devices to.</param>
        /// <returns>The outcome of the import.</returns>
        BackgroundDeviceImportResult ImportBackgroundDevices(IDataStore dataStore, IEnumerable<BackgroundPoint> floorplanExtractedPoints, DbScreen screen);

        /// <summary>
        /// Shows the missing extracted points.
        /// </summary>
        /// <param name="missingDevices">The missing devices.</param>
        /// <param name="screenName">Name of the screen.</param>
        void ShowMissingExtractedPoints(IEnumerable<BackgroundPoint> missingDevices, string screenName);

        /// <summary>
        /// Lets the user select a smoke control icon.
        /// </summary>
        /// <param name="dataStore">Source of data where device types, icons, and other information is obtained from.</param>
        /// <param name="fileLocator">Locates .ICO and animation XML files.</param>
        /// <param name="buildingId">Building id.</param>
        /// <param name="deviceId">Device id.</param>
        /// <param name="isNew">Whether this is a new smoke control icon.</param>
        /// <param name="icon">Current icon.</param>
        /// <returns>New icon key or null.</returns>
        int? EditSmokeControlIcon(IDataStore dataStore, SystemFileLocator fileLocator, int buildingId, int deviceId, bool isNew = false, DbIcon? icon = null);

        /// <summary>
        /// Lets the user edit the navigation element.
        /// </summary>
        /// <param name="dataStore">Source of data where device types, icons, and other information is obtained from.</param>
        /// <param name="fileSystem">Abstraction over file tiles.</param>
        /// <param name="fileLocator">Locates .ICO and animation XML files.</param>
        /// <param name="icon">Current icon.</param>
        /// <param name="display">Current navigation display settings.</param>
        /// <returns>New icon key or null.</returns>
        int? EditNavigationElement(IDataStore dataStore, IMatrixFileSystem fileSystem, SystemFileLocator fileLocator, DbIcon? icon, NavigationElementDisplay? display);

        /// <summary>
        /// Lets the user configure building schematics.
        /// </summary>
        /// <param name="dataStore">Source of data where device types, icons, and other information is obtained from.</param>
        /// <param name="dialogService">The dialog service.</param>
        /// <param name="buildingId">Building key.</param>
        /// <param name="fileSystem">File system object.</param>
        void ConfigureBuildingSchematics(IDataStore dataStore, IDialogService dialogService, int buildingId, IMatrixFileSystem fileSystem);
    }
}
