/*
 * Assembles the context menu model for a device, an event or a map icon. Create resolves the
 * device and event from whatever was passed, then fills separate command groups: smoke control,
 * history, linked media, operator responses, panel commands and clear event. Each group is built
 * by a small helper that wraps shared services in a command object. User and key permissions are
 * read when the menu is built, so each command's enabled state reflects the moment the menu
 * opened. The explorer pane model is lazy and is only created when an application panel command is
 * needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Workstation.Client;
using Matrix.Workstation.Commands;
using Matrix.Workstation.History;
using Matrix.Workstation.Users;
using Matrix.Workstation.Views;

namespace Matrix.Workstation.ViewModels
{
    internal sealed class DeviceContextMenuViewModelFactory
    {
        public DeviceContextMenuViewModelFactory(WorkstationData workstationData, IUserLoginService userLoginService, IMatrixDataCache matrixDataCache, IMatrixFileSystem fileSystem, DeviceCommandAccessor deviceCommandAccessor, NfnAudioSystem nfnAudioSystem, KeyPermissions keyPermissions, SystemLogger systemLogger, IDialogService dialogService, ModularView modularView, LinkedMediaAudioPlayer linkedMediaAudioPlayer, DeviceCommandExecutor deviceCommandExecutor, DeviceHistoryRequest deviceHistoryRequest, IClientController clientController, Lazy<NfnExplorerPaneViewModel> nfnExplorerPaneViewModel, ClientLocalEventCache clientLocalEventCache, SmokeControlCommander smokeControlCommander)
        {
            WorkstationData = workstationData;
            UserLoginService = userLoginService;
            MatrixDataCache = matrixDataCache;
            FileSystem = fileSystem;
            DeviceCommandAccessor = deviceCommandAccessor;
            NfnAudioSystem = nfnAudioSystem;
            KeyPermissions = keyPermissions;
            SystemLogger = systemLogger;
            DialogService = dialogService;
            ModularView = modularView;
            LinkedMediaAudioPlayer = linkedMediaAudioPlayer;
            DeviceCommandExecutor = deviceCommandExecutor;
            DeviceHistoryRequest = deviceHistoryRequest;
            ClientController = clientController;
            NfnExplorerPaneViewModel = nfnExplorerPaneViewModel;
            ClientLocalEventCache = clientLocalEventCache;
            SmokeControlCommander = smokeControlCommander;
        }

        private IMatrixDataCache MatrixDataCache { get; }
        private WorkstationData WorkstationData { get; }
        private IUserLoginService UserLoginService { get; }
        private IMatrixFileSystem FileSystem { get; }
        private DeviceCommandAccessor DeviceCommandAccessor { get; }
        private NfnAudioSystem NfnAudioSystem { get; }
        private KeyPermissions KeyPermissions { get; }
        private SystemLogger SystemLogger { get; }
        private IDialogService DialogService { get; }
        private ModularView ModularView { get; }
        private LinkedMediaAudioPlayer LinkedMediaAudioPlayer { get; }
        private DeviceCommandExecutor DeviceCommandExecutor { get; }
        private DeviceHistoryRequest DeviceHistoryRequest { get; }
        private IClientController ClientController { get; }
        private SmokeControlCommander SmokeControlCommander { get; }
        private Lazy<NfnExplorerPaneViewModel> NfnExplorerPaneViewModel { get; }
        private ClientLocalEventCache ClientLocalEventCache { get; }

        /// <summary>
        /// Any argument may be null. The device comes from the icon when none is given, and the
        /// event defaults to the device's first event. Callers get a model whose groups are empty
        /// wherever nothing applies.
        /// </summary>
        public IDeviceContextMenuViewModel Create(IDevice device, IEvent e = null, IIcon icon = null)
        {
            var viewModel = new DeviceContextMenuViewModel();
            device = device ?? icon?.Device;
            e = e ?? device?.Events.FirstOrDefault();
            // False when there is no device, because the null-propagated comparison yields null
            // rather than true.
            var hasSmokeControlDeviceCommand = device?.DeviceType.CategoryKey == DeviceType.SmokeControl;

            // The title uses the first non-null value in this order: the formatted device label,
            // the icon's navigation screen, macro, audio group, and finally the icon caption.
            viewModel.Title = device?.ToString(WorkstationData.DeviceLabelFormat) ?? icon?.NavigationScreen?.Name ?? icon?.Macro?.Name ?? icon?.AudioGroup?.Name ?? icon?.Caption;

            // Smoke commands are added only when a device and an icon are both present. For
            // example, a smoke control device opened without an icon by a user who has the
            // permission skips both branches and builds a normal menu without smoke commands.
            if (device != null && icon != null && hasSmokeControlDeviceCommand && KeyPermissions.CanSmokeControl)
            {
                viewModel.SmokeControlDeviceCommands.AddRange(SmokeControlCommander.GetCommands(device));
            }
            else if (hasSmokeControlDeviceCommand && !KeyPermissions.CanSmokeControl)
            {
                // Without smoke control key permissions the menu stays empty,
                // so other lobby users are not confused.
                return viewModel;
            }

            if (device != null)
            {
                viewModel.DeviceHistoryCommand = GetDeviceHistoryCommand(device, enabled: UserLoginService.User.Permissions.CanView);
            }

            if (device != null)
            {
                // With no event or no status class the id is 0, so only device links stored with
                // status class 0 are offered.
                var statusClassId = e?.StatusClass?.Id ?? 0;
                foreach (var f in device.FileLinks)
                {
                    if (f.StatusClassId != statusClassId || string.IsNullOrWhiteSpace(f.FileName))
                    {
                        continue;
                    }

                    // Paging can be active when the menu is built, so audio and video links are
                    // left out here. LinkedMediaCommand checks again at execution time.
                    if (NfnAudioSystem.IsAttemptingPage && f.LinkType.In(DbIconLinkTypeEnum.AudibleMessage, DbIconLinkTypeEnum.Video))
                    {
                        // Don't allow playback of audio or video while paging is active.
                        continue;
                    }

                    // Link types outside the four known media kinds give a null caption and path
                    // and are skipped. The caption helper also reports a missing file in its text,
                    // but such a link is still added.
                    var caption = GetLinkedMediaCaption(f.LinkType, f.FileName);
                    var filePath = GetLinkedMediaFilePath(FileSystem, f.LinkType, f.FileName);
                    if (caption != null && filePath != null)
                    {
                        var canView = UserLoginService.User.Permissions.CanView;
                        // The device link is passed as both arguments, so the command builds a key
                        // scoped to the device and status class. The icon branch below passes
                        // null, which gives an icon-scoped key.
                        viewModel.LinkedMediaCommands.Add(GetLinkedMediaCommand(f, f, canView));
                    }
                }
            }
            else
            {
                // An absent icon is treated as having no links. Icon links are not filtered by
                // status class.
                foreach (var f in icon?.FileLinks ?? new FileLink[]{})
                {
                    if (string.IsNullOrWhiteSpace(f.FileName))
                    {
                        continue;
                    }

                    if (NfnAudioSystem.IsAttemptingPage && f.LinkType.In(DbIconLinkTypeEnum.AudibleMessage, DbIconLinkTypeEnum.Video))
                    {
                        // Don't allow playback of audio or video while paging is active.
                        continue;
                    }

                    var caption = GetLinkedMediaCaption(f.LinkType, f.FileName);
                    var filePath = GetLinkedMediaFilePath(FileSystem, f.LinkType, f.FileName);
                    if (caption != null && filePath != null)
                    {
                        var canView = UserLoginService.User.Permissions.CanView;
                        viewModel.LinkedMediaCommands.Add(GetLinkedMediaCommand(f, null, canView));
                    }
                }
            }

            // The placeholder appears only for plain icons that have no navigation, audio group or
            // macro target and for which no media survived the filters.
            if (icon != null && icon.NavigationScreen == null && icon.AudioGroup == null && icon.Macro == null && viewModel.LinkedMediaCommands.Count == 0)
            {
                viewModel.LinkedMediaCommands.Add(new NamedCommand("(No Linked Media)".Translate()));
            }

            if (device != null)
            {
                foreach (var response in WorkstationData.OperatorResponses)
                {
                    // Operator responses are added in the order they are configured, followed by a
                    // free-text entry. All of these need local control to be enabled.
                    viewModel.UserResponseCommands.Add(GetUserResponseCommand(device, response, enabled: UserLoginService.User.Permissions.HasLocalControl));
                }

                viewModel.UserResponseCommands.Add(GetCustomUserResponseCommand("Custom...".Translate(), device, enabled: UserLoginService.User.Permissions.HasLocalControl));
            }

            if (device != null)
            {
                var deviceCommands = DeviceCommandAccessor.GetCommands(device);

                foreach (var c in deviceCommands)
                {
                    var name = c.Name;
                    // The checks run in order, so only the first missing permission is named. For
                    // example, a command lacking both key and user permission reads "(Not
                    // Available)".
                    if (!c.HasKeyPermissions)
                    {
                        name = "%1 (Not Available)".Translate(name);
                    }
                    else if (!c.HasUserPermissions)
                    {
                        name = "%1 (Access Denied)".Translate(name);
                    }
                    else if (!c.HasControl)
                    {
                        name = "%1 (Control Required)".Translate(name);
                    }
                    viewModel.PanelCommands.Add(GetPanelCommand(name, c, device));
                }
            }

            if (e != null)
            {
                // Clearing is allowed only for events with card number 0 and for users who can
                // configure the system.
                viewModel.ClearEventCommand = GetClearEventCommand(e, UserLoginService.User, enabled: e.CardNumber == 0 && UserLoginService.User.Permissions.CanConfigureSystem);
            }

            return viewModel;
        }

        /// <summary>
        /// The file path is resolved twice, here and by the caller. A missing file changes only the
        /// wording, so the entry still appears.
        /// </summary>
        private string GetLinkedMediaCaption(DbIconLinkTypeEnum linkType, string fileName)
        {
            var isFilePresent = FileSystem.FileExists(GetLinkedMediaFilePath(FileSystem, linkType, fileName));
            switch (linkType)
            {
                case DbIconLinkTypeEnum.Image:
                    return isFilePresent ? "View Picture".Translate() : "View Picture (File Not Found)".Translate();
                case DbIconLinkTypeEnum.AudibleMessage:
                    return isFilePresent ? "Play Audible Message".Translate() : "Play Audible Message (File Not Found)".Translate();
                case DbIconLinkTypeEnum.Documentation:
                    return isFilePresent ? "View Documentation".Translate() : "View Documentation (File Not Found)".Translate();
                case DbIconLinkTypeEnum.Video:
                    return isFilePresent ? "View Video".Translate() : "View Video (File Not Found)".Translate();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns null for unknown link types, and Create uses that null to drop the link.
        /// </summary>
        private static string GetLinkedMediaFilePath(IMatrixFileSystem fileSystem, DbIconLinkTypeEnum linkType, string fileName)
        {
            switch (linkType)
            {
                case DbIconLinkTypeEnum.Image:
                    return fileSystem.LiveSystem.Images.GetFile(fileName);
                case DbIconLinkTypeEnum.AudibleMessage:
                    return fileSystem.LiveSystem.Audio.GetFile(fileName);
                case DbIconLinkTypeEnum.Documentation:
                    return fileSystem.LiveSystem.Documents.GetFile(fileName);
                case DbIconLinkTypeEnum.Video:
                    return fileSystem.LiveSystem.Videos.GetFile(fileName);
                default:
                    return null;
            }
        }

        private NamedCommand GetUserResponseCommand(IDevice device, string message, bool enabled)
        {
            return new UserResponseCommand(message, device, enabled, SystemLogger);
        }

        private NamedCommand GetCustomUserResponseCommand(string name, IDevice device, bool enabled)
        {
            return new UserResponseCustomCommand(name, DialogService, device, enabled, SystemLogger);
        }

        public NamedCommand GetLinkedMediaCommand(FileLink fileLink, DeviceFileLink deviceFileLink, bool hasPermission)
        {
            return new LinkedMediaCommand(hasPermission, FileSystem, ModularView, fileLink, deviceFileLink, LinkedMediaAudioPlayer, NfnAudioSystem);
        }

        /// <summary>
        /// An empty application name means a command the panel runs itself. Any other name opens an
        /// application pane, and only that path forces creation of the lazy explorer model.
        /// </summary>
        private INamedCommand GetPanelCommand(string name, ClientCommand command, IDevice device)
        {
            if (string.IsNullOrEmpty(command.ApplicationName))
            {
                return new PanelCommandCommand(name, command, DialogService, DeviceCommandExecutor);
            }
            return new PanelApplicationCommand(name, command, ModularView, device, NfnExplorerPaneViewModel.Value);
        }

        private NamedCommand GetDeviceHistoryCommand(IDevice device, bool enabled)
        {
            return new DeviceHistoryCommand(device, enabled, ModularView, DeviceHistoryRequest);
        }

        private INamedCommand GetClearEventCommand(IEvent @event, User user, bool enabled)
        {
            return new ClearEventCommand(DialogService, @event, ClientController, user, enabled, KeyPermissions);
        }
    }
}
