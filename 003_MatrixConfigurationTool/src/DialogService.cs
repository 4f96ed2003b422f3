/*
 * Opens the configuration tool's modal windows, message boxes and file pickers and turns what the
 * user did into return values. Most methods build a view model, wrap it in a window, show it
 * modally through TryShowWindow or TryShowEditor, and then read the result from the view model
 * after the window closes; null usually stands for a cancelled dialog. The open-file dialogs are
 * static, created on first use and reused, so they remember the last folder between calls. Image
 * and background picks are checked against the filter's extensions and against FileLocator's
 * system directories, which yields an ExistingFile, an UnregisteredFile or, after an overwrite
 * prompt, a renamed copy. DialogExtensions logs any exception raised while a window is shown,
 * reports a generic error and closes the window.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;

using Matrix.Common;
using Matrix.Common.Ui;
using Matrix.Common.Ui.ViewModels;
using Matrix.Common.Ui.Views;

using Matrix.ConfigurationTool.ViewModels;
using Matrix.ConfigurationTool.Views;
using Prism.Events;
using OpenFileDialog = Microsoft.Win32.OpenFileDialog;
using MessageBox = Matrix.Common.Ui.Views.MessageBox;

namespace Matrix.ConfigurationTool
{
    internal sealed class DialogService : IDialogService
    {
        /// <summary>
        /// These dialogs are static, so every DialogService instance shares them for the life of
        /// the process.
        /// </summary>
        private static System.Windows.Forms.ColorDialog ColorDialog { get; set; }
        private static OpenFileDialog BackgroundsDialog { get; set; }
        private static OpenFileDialog ImagesDialog { get; set; }
        private static OpenFileDialog MatrixDbsDialog { get; set; }
        private static OpenFileDialog PanelDbsDialog { get; set; }

        public SystemFileLocator FileLocator { get; }

        public DialogService(SystemFileLocator fileLocator)
        {
            FileLocator = fileLocator;
        }

        public int? OpenLogin(IMatrixDB matrixDb)
        {
            LoginWindowViewModel model = new LoginWindowViewModel(new LoginService(matrixDb), false);
            new LoginWindow(model).TryShowWindow(this);
            // The id is whatever the login view model holds once the window has closed.
            return model.ResultUserId;
        }

        public string LocateDatabase(IMatrixFileSystem fileSystem)
        {
            DataImportWindowViewModel model = new DataImportWindowViewModel(this, fileSystem);
            new DataImportWindow(model).TryShowWindow(this);
            return model.DatabaseLocation;
        }

        public string GetSystem(IMatrixFileSystem fileSystem, LocalSystemImporter localImporter, RemoteSystemImporter remoteImporter)
        {
            SystemSelectWindowViewModel model = new SystemSelectWindowViewModel(fileSystem, this, localImporter, remoteImporter);
            new SystemSelectWindow(model).TryShowWindow(this);
            return model.OriginSystem;
        }

        /// <summary>
        /// Cancel returns null and No returns false without publishing anything. Only Yes publishes
        /// DataSaveRequestedEvent carrying isSystemDb, so that subscribers perform the save. Yes is
        /// the preselected button.
        /// </summary>
        public bool? AskForSaveChanges(IEventAggregator eventAggregator, bool isSystemDb)
        {
            string message = isSystemDb ? "Save and synchronize system?".Translate() :
                "Would you like to save your changes?".Translate();

            var answer = YesNoCancel(message, string.Empty, true);
            if (answer == true)
            {
                eventAggregator.GetEvent<DataSaveRequestedEvent>().Publish(isSystemDb);
            }

            return answer;
        }

        public NodeMigration MigrateNode(IMatrixDB matrixDb, DbNode node)
        {
            NodeMigrationViewModel model = new NodeMigrationViewModel(this, node, matrixDb);
            new NodeMigrationWindow(model).TryShowWindow(this);
            return model.GetResult();
        }

        public void EditUnmigratedDevices(IMatrixDB matrixDb, IEnumerable<DbDevice> unmigratedDevices)
        {
            new UnmigratedDevicesWindow(new UnmigratedDevicesViewModel(matrixDb, unmigratedDevices)).TryShowWindow(this);
        }

        public bool ShowMacroOptionProperties(MacroOptionViewModel macroOption)
        {
            var model = new MacroOptionWindowViewModel(this, macroOption);
            new MacroOptionWindow (model).TryShowWindow (this);
            return model.CloseResult;
        }

        public ScreenPropertiesEditorResult AddScreen(IDataStore dataStore, IHardwareKey hardwareKey, SystemFileLocator fileLocator, int parentId, int buildingId, string parentName, bool isAddingMultiple)
        {
            // A null screen puts the view model in add mode, while EditScreen passes the current
            // screen instead.
            var viewModel = new ScreenViewModel(null, dataStore, this, fileLocator, hardwareKey.Brand, parentId, buildingId, parentName, isAddingMultiple);
            var window = new ScreenPropertiesWindow(new ScreenPropertiesWindowViewModel(viewModel));

            // Passing false keeps the window's own size instead of stretching it over the view
            // container.
            window.TryShowEditor(this, false);

            return viewModel.Result;
        }

        public ScreenPropertiesEditorResult EditScreen(IDataStore dataStore, IHardwareKey hardwareKey, SystemFileLocator fileLocator, int parentId, int buildingId, string parentName, DbScreen currentScreen)
        {
            var viewModel = new ScreenViewModel(currentScreen, dataStore, this, fileLocator, hardwareKey.Brand, parentId, buildingId, parentName);
            var windowViewModel = new ScreenPropertiesWindowViewModel(viewModel);
            var window = new ScreenPropertiesWindow(windowViewModel);

            window.TryShowEditor(this, false);

            return viewModel.Result;
        }
        public DeviceIconEditResult EditDevice(IDataStore dataStore, IMatrixFileSystem fileSystem, SystemFileLocator fileLocator, DeviceEditMode editMode, DbDevice? device)
        {
            var model = new DeviceIconWindowViewModel(new DeviceIconViewModel(device, editMode, dataStore.MatrixDb, dataStore.MstStatDb, fileLocator, this));
            new DeviceIconWindow(model).TryShowEditor(this, false);
            return model.GetResult();
        }

        public InformationLabelEditorResult EditInformationLabel(IMatrixDB matrixDb, IMatrixFileSystem fileSystem, SystemFileLocator fileLocator, DbIcon? icon, int screenKey)
        {
            var model = new InformationLabelWindowViewModel(new InformationLabelViewModel(icon, screenKey, matrixDb, this, fileLocator));
            new InformationLabelWindow(model).TryShowEditor(this, false);
            return model.Result;
        }
        public int? EditMacroButton(IDataStore dataStore, IMatrixFileSystem fileSystem, SystemFileLocator fileLocator, DbIcon? icon)
        {
            var windowViewModel = new MacroButtonViewModel(icon, dataStore.MatrixDb, this, fileLocator);
            var macroButtonWindowViewModel = new MacroButtonWindowViewModel(windowViewModel);
            var window = new MacroButtonWindow(macroButtonWindowViewModel);

            window.TryShowEditor(this, false);

            // A window closed without saving yields null; otherwise the id comes from the inner
            // view model.
            if (!macroButtonWindowViewModel.IsSaved)
            {
                return null;
            }

            return windowViewModel.Id;
        }

        public int? EditNavigationElement(IDataStore dataStore, IMatrixFileSystem fileSystem, SystemFileLocator fileLocator, DbIcon? icon, NavigationElementDisplay? display)
        {
            NavigationElementViewModel viewModel;
            // The icon takes precedence. When both arguments are null, the default value of the
            // display is used.
            if (icon.HasValue)
            {
                viewModel = new NavigationElementViewModel(icon.Value, dataStore.MatrixDb, this, fileLocator);
            }
            else
            {
                viewModel = new NavigationElementViewModel(display.GetValueOrDefault(), dataStore.MatrixDb, this, fileLocator);
            }

            var navigationElementWindowViewModel = new NavigationElementWindowViewModel(viewModel);
            var window = new NavigationElementWindow(navigationElementWindowViewModel);

            window.TryShowEditor(this, false);

            if (!navigationElementWindowViewModel.IsSaved)
            {
                return null;
            }

            return viewModel.Id;
        }

        public int? EditAudioButton(IDataStore dataStore, IMatrixFileSystem fileSystem, SystemFileLocator fileLocator, DbIcon? icon)
        {
            var windowViewModel = new AudioButtonViewModel(icon, dataStore.MatrixDb, this, fileLocator);
            var audioButtonWindowViewModel = new AudioButtonWindowViewModel(windowViewModel);
            var window = new AudioButtonWindow(audioButtonWindowViewModel);


            window.TryShowEditor(this, false);

            if (!audioButtonWindowViewModel.IsSaved)
            {
                return null;
            }

            return windowViewModel.Id;
        }
        public int? EditLinkToOperation(IDataStore dataStore, int screenID, int ObjectID, int color, int pattern)
        {
             var windowViewModel = new SmokeControlZoneLinkToOperationViewModel(dataStore.MatrixDb, screenID, ObjectID, color, pattern, this);
             var linkWindowViewModel = new SmokeControlZoneLinkToOperationWindowViewModel (windowViewModel);
             var window = new SmokeControlZoneLinkToOperationWindow(linkWindowViewModel);

            window.TryShowEditor(this, false);

            if (!linkWindowViewModel.IsSaved)
            {
                return null;
            }

            return windowViewModel.ObjectID;
        }
        public DbScreen? GetScreen(IMatrixDB matrixDb)
        {
            ScreenSelectionWindowViewModel model = new ScreenSelectionWindowViewModel(matrixDb);
            // setSize is left at true here, so this window is sized to the view container.
            new ScreenSelectionWindow(model).TryShowEditor(this);
            if (!model.IsSaved)
            {
                return null;
            }

            // The result is also null when the user saved without selecting a screen.
            return model.SelectedScreen?.Screen.Key;
        }

        public BackgroundDeviceImportResult ImportBackgroundDevices(IDataStore dataStore, IEnumerable<BackgroundPoint> floorplanExtractedPoints, DbScreen screen)
        {
            var matchBackgroundIconsViewModel = new BackgroundIconsViewModel(dataStore.MatrixDb, dataStore.MstStatDb, this, floorplanExtractedPoints, screen);
            new BackgroundIconsWindow(matchBackgroundIconsViewModel).TryShowEditor(this);

            return matchBackgroundIconsViewModel.Result;
        }

        public void ShowMissingExtractedPoints(IEnumerable<BackgroundPoint> missingDevices, string screenName)
        {
            var model = new BackgroundDevicesExportViewModel(this, missingDevices, screenName);
            var window = new BackgroundDeviceExportWindow(model);
            // This window is shown with a plain ShowDialog, so an exception here is neither logged
            // nor reported the way TryShowWindow does it.
            window.ShowDialog();
        }

        public void ConfigureBuildingSchematics(IDataStore dataStore, IDialogService dialogService, int buildingId, IMatrixFileSystem fileSystem)
        {
            // TryShowEditor already handles failures while the window is shown, so this catch
            // covers errors from building the view model and window. Those errors are written only
            // to the console, and the user sees no message.
            try
            {
                var model = new BuildingSchematicConfigurationWindowViewModel (dataStore, buildingId, fileSystem, this);
                new BuildingSchematicConfigurationWindow (model).TryShowEditor(this, false);
            }
            catch (Exception e)
            {
                Console.WriteLine("ConfigureBuildingSchematics Exception: " + e.Message);
            }
        }

        public int? EditSmokeControlIcon(IDataStore dataStore, SystemFileLocator fileLocator, int buildingID, int deviceId, bool isNew, DbIcon? icon = null)
        {
            var model = new SmokeControlIconWindowViewModel(dataStore, this, fileLocator, buildingID, deviceId, isNew, this, icon);
            new SmokeControlIconWindow(model).TryShowEditor(this, false);

            if (!model.IsSaved)
            {
                return null;
            }

            return model.Id;
        }

        /// <summary>
        /// Returns null when the dialog is cancelled. After a pick, the dialog is pointed at the
        /// chosen folder and name so that the reused dialog reopens there; for example,
        /// C:\Data\img.png sets InitialDirectory to C:\Data\ and FileName to img.png.
        /// </summary>
        private static string GetFile(OpenFileDialog dialog)
        {
            var fileName = dialog.ShowDialog() == true ? dialog.FileName : null;
            if (fileName == null)
            {
                return null;
            }

            // The +1 keeps the trailing separator. A path with no separator gives -1 + 1 = 0,
            // which leaves an empty InitialDirectory.
            dialog.InitialDirectory = fileName.Substring(0, fileName.LastIndexOf(Path.DirectorySeparatorChar) + 1);
            dialog.FileName = Path.GetFileName(fileName);
            return fileName;
        }

        /// <summary>
        /// A file whose name is not found in the system directory becomes an UnregisteredFile aimed
        /// at the local configuration system's directory. A name that exists and was picked from a
        /// located directory becomes an ExistingFile. A name that exists but was picked from
        /// another folder leads to the overwrite prompt.
        /// </summary>
        private IFile GetFile(string filter, Func<ISystemDirectory, IFileSystemDirectory> getPath, OpenFileDialog dialog, string fileName = null)
        {
            // A null name clears the field, so the previous pick is not preselected.
            dialog.FileName = fileName ?? string.Empty;
            var path = GetFile(dialog);

            if (path == null)
            {
                return null;
            }

            // A chosen path with no dot has no extension, so it matches no pattern below.
            var dotIndex = path.LastIndexOf(".", System.StringComparison.InvariantCulture);
            var ext = dotIndex < 0 ? null : path.Substring(dotIndex);
            // Only the part after the last '|' is checked: it is split on ';', and each entry is
            // trimmed and stripped of its leading '*' before a case-insensitive comparison. For
            // example, "*.png;*.bmp" yields ".png" and ".bmp", so photo.PNG passes. An empty entry
            // from a trailing ';' never matches, because ext is either null or starts with a dot.
            if (filter.Split('|').Last().Split(';').All(ex => !string.Equals(ex.Trim().TrimStart('*'), ext, StringComparison.InvariantCultureIgnoreCase)))
            {
                OpenMessage("Invalid File".Translate());
                return null;
            }

            if (!FileLocator.FileExists(Path.GetFileName(path), getPath))
            {
                return new UnregisteredFile(path, getPath(FileLocator.GetLocalConfigurationSystem()));
            }

            // This point is reached only when the name already exists in the system directory.
            if (FileLocator.FileExists(Path.GetFileName(path), getPath) && FileLocator.ContainsDirectory(Path.GetDirectoryName(path), getPath))
            {
                return new ExistingFile(path);
            }

            var result = this.ShowOverwriteDialog();

            switch (result)
            {
                case OverwriteDialogResult.Overwrite:
                {
                    // Overwrite keeps the original name, so the import replaces the registered
                    // file.
                    return new UnregisteredFile(path, getPath(FileLocator.GetLocalConfigurationSystem()));
                }
                case OverwriteDialogResult.KeepBoth:
                {
                    // KeepBoth imports the file under a name from GetUniqueFileName, so the
                    // existing file stays in place.
                    return new UnregisteredFile(path, getPath(FileLocator.GetLocalConfigurationSystem()), FileLocator.GetUniqueFileName(Path.GetFileName(path), getPath));
                }
                // Cancel, or any other answer, abandons the pick.
                default:
                {
                    return null;
                }
            }
        }

        private OverwriteDialogResult ShowOverwriteDialog()
        {
            OverwriteDialogViewModel model = new OverwriteDialogViewModel();
            new OverwriteDialog(model).TryShowWindow(this);
            return model.OverwriteDialogResult;
        }

        /// <summary>
        /// This overload starts in the live system's folder that getPath selects, whereas the
        /// static overload takes the folder directly. Both require the chosen file to exist.
        /// </summary>
        private OpenFileDialog CreateDialog(string filter, Func<ISystemDirectory, IFileSystemDirectory> getPath, string title = null)
        {
            return new OpenFileDialog
            {
                Title = title ?? string.Empty,
                Filter = filter,
                InitialDirectory = getPath(this.FileLocator.GetLiveSystem()).Directory,
                CheckFileExists = true
            };
        }

        private static OpenFileDialog CreateDialog(string filter, string initialDirectory, string title = null)
        {
            return new OpenFileDialog
            {
                Title = title ?? string.Empty,
                Filter = filter,
                InitialDirectory = initialDirectory,
                CheckFileExists = true
            };
        }

        public void OpenMessage(string message, string caption = "")
        {
            // An empty caption is replaced by the translated tool name through DefaultIfEmpty.
            caption = caption.DefaultIfEmpty("Configuration Tool".Translate());
            MessageBox.Show(message, caption);
        }

        public bool? YesNoCancel(string message, string caption, bool? @default = false)
        {
            // The @default value picks the preselected button through ToMessageBoxResult. A null
            // result means Cancel.
            return Prompt(message, caption, MessageBoxButton.YesNoCancel, @default);
        }

        public bool YesNo(string message, string caption = "", bool @default = false)
        {
            // A null answer collapses to false, so any outcome other than Yes counts as No.
            return Prompt(message, caption, MessageBoxButton.YesNo, @default) ?? false;
        }

        public bool OkCancel(string message, string caption = "", bool @default = false)
        {
            return Prompt(message, caption, MessageBoxButton.OKCancel, @default) ?? false;
        }
        private bool? Prompt(string message, string caption, MessageBoxButton button, bool? @default)
        {
            return MessageBox
                .Show(message, caption, button, @default.ToMessageBoxResult(button))
                .ToBool();
        }

        public void ShowProgress(Action<IProgressReporter> action, string title, bool sta = false)
        {
            ProgressWindow.ShowDialog(title, action, sta);
        }

        public string OpenTextInputPrompt(string title, string prompt, string hintText, string defaultValue, int maxLength, bool allowEmptyValue = false)
        {
            var textInputViewModel = new TextInputViewModel(title, prompt, maxLength, hintText, defaultValue);
            textInputViewModel.AllowEmptyValue = allowEmptyValue;

            var wnd = new TextInputWindow(textInputViewModel);
            // Before the main window is shown (the description prompt of DataLoader) there is no owner.
            wnd.Owner = System.Windows.Application.Current.MainWindow?.IsVisible == true ? System.Windows.Application.Current.MainWindow : null;
            wnd.ShowDialog();

            // The entered text is returned only when the prompt was saved; otherwise the result is
            // null.
            return textInputViewModel.IsSaved ? textInputViewModel.Text : null;
        }

        public string GetMatrixDatabase()
        {
            // This filter accepts only files named Matrix.mdb.
            string extension = string.Format("{0} (Matrix.mdb) | Matrix.mdb", "Matrix Database".Translate());

            if (MatrixDbsDialog == null)
            {
                MatrixDbsDialog = CreateDialog (extension, MatrixApplication.RootDataPath, 
                    "Choose A Matrix Database".Translate());
            }

            // The name is reset on every call to the default database file name, while the
            // remembered folder is kept.
            MatrixDbsDialog.FileName = SystemDirectory.MatrixDbFileName;
            return GetFile(MatrixDbsDialog);
        }

        public string GetPanelDatabase()
        {
            if (PanelDbsDialog == null)
            {
                // The starting folder is fixed when the dialog is first created, so later changes
                // to the live system do not move it.
                PanelDbsDialog = CreateDialog("Access Database (*.mdb, *.accdb) PCI Tools Database (*.pci) | *.mdb;*.accdb;*.pci;", FileLocator.GetLiveSystem().Directory,
                    "Select Database".Translate());
            }

            return GetFile(PanelDbsDialog);
        }

        public string GetCsvFilePath()
        {
            // The save dialog is created anew on every call, so it remembers no folder.
            var dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.Filter = "Comma Delimited".Translate() + " (.csv) |*.csv";
            var result = dialog.ShowDialog();

            if (result != true)
            {
                return null;
            }

            return dialog.FileName;
        }


        /// <summary>
        /// A null color preselects black. The result is a Win32 COLORREF laid out as 0x00BBGGRR, so
        /// pure red gives 255; a cancelled dialog gives null.
        /// </summary>
        public int? GetColor(Color? color)
        {
            if (!color.HasValue)
            {
                color = Color.Black;
            }

            if (ColorDialog == null)
            {
                ColorDialog = new System.Windows.Forms.ColorDialog { Color = color.Value };
            }
            else
            {
                ColorDialog.Color = color.Value;
            }

            var answer = ColorDialog.ShowDialog();
            if (answer != System.Windows.Forms.DialogResult.OK)
            {
                return null;
            }
            else
            {
                return ColorTranslator.ToWin32(ColorDialog.Color);
            }
        }

        public IFileDialog2 FileDialog
        {
            // Each read of this property creates a new FileDialog2 bound to this service.
            get { return new FileDialog2(this); }
        }

        /// <summary>
        /// The extension check reads only the list after the last '|', so image picks accept png,
        /// bmp, gif, jpg and wmf. The fileName argument, if given, is preselected in the dialog.
        /// </summary>
        public IFile GetImageFile(string fileName = null)
        {
            string extension = string.Format("{0} (*.bmp, *.gif, *.jpg, *.png, *.wmf) |*.png;*.bmp;*.gif;*.jpg;*.wmf;",
                                             "Image Files".Translate());

            if (ImagesDialog == null)
            {
                ImagesDialog = CreateDialog(extension, sd => sd.Images);
            }

            return GetFile(extension, sd => sd.Images, ImagesDialog, fileName);
        }

        public IFile GetBackgroundFile(string fileName)
        {
            // Backgrounds accept emf and dxf in addition to the image formats, and they are
            // registered under the Backgrounds directory.
            string extension =
                string.Format(
                    "{0} (*.bmp, *.gif, *.jpg, *.png, *.wmf, *.emf, *.dxf) |*.png;*.bmp;*.gif;*.jpg;*.wmf;*.emf;*.dxf",
                    "Image Files".Translate());

            if (BackgroundsDialog == null)
            {
                BackgroundsDialog = CreateDialog(extension, sd => sd.Backgrounds);
            }

            return GetFile(extension, sd => sd.Backgrounds, BackgroundsDialog, fileName);
        }
    }

    internal static class DialogExtensions
    {
        /// <summary>
        /// When setSize is true, the window copies the current view container's position and size,
        /// so the lightbox covers it. The window is then shown modally through LightBoxDialog.
        /// </summary>
        public static void TryShowEditor(this Window window, IMessageDialog dialogService, bool setSize = true)
        {
            if (setSize)
            {
                window.Left = ViewContainerProvider.Current.Left;
                window.Top = ViewContainerProvider.Current.Top;
                window.Width = ViewContainerProvider.Current.Width;
                window.Height = ViewContainerProvider.Current.Height;
            }

            try
            {
                LightBoxDialog.ShowDialog(window);
            }
            catch (Exception ex)
            {
                // After any failure the exception is logged, a generic message is shown, and the
                // window is closed so that it does not stay open.
                LoggerProvider.Current.Log(ex);
                dialogService.OpenMessage("An unknown error has occurred.".Translate());
                window.Close();
            }
        }

        public static void TryShowWindow(this Window window, IMessageDialog dialogService)
        {
            try
            {
                window.ShowDialog();
            }
            catch (Exception ex)
            {
                LoggerProvider.Current.Log(ex);
                dialogService.OpenMessage("An unknown error has occurred.".Translate());
                window.Close();
            }
        }
    }
}
