/*
 * Defines the workstation's menu entries; most of them open a view in the ModularView by its
 * ViewKeys key. PermissionMenuItem makes an entry's visibility follow its ViewPermission's CanOpen
 * and re-evaluates it whenever that value changes. The audio, macro and smoke entries also check
 * the key's CanUlControl when clicked and show a licensing message instead of opening their view.
 * The About entry takes no view permission and opens the splash dialog.
 */
using Matrix.Common;
using Matrix.Workstation.ViewModels;
using Matrix.Workstation.Views;

namespace Matrix.Workstation
{
    /// <summary>
    /// Base class for entries whose visibility follows a view permission; subclasses only decide
    /// what Execute opens.
    /// </summary>
    internal abstract class PermissionMenuItem : MenuItemViewModel
    {
        protected PermissionMenuItem(string name, ViewPermission viewPermission)
            : base(name)
        {
            ViewPermission = viewPermission;
            // Keeps visibility in step after construction, for example after a user change; the
            // handler captures this item, so the permission keeps the item referenced while it
            // holds the subscription.
            ViewPermission.CanOpenChanged += (sender, e) => UpdateIsVisible();
            // Sets the initial visibility, because the handler above runs only when the event is
            // raised later.
            UpdateIsVisible();
        }

        private ViewPermission ViewPermission { get; }

        private void UpdateIsVisible()
        {
            IsVisible = ViewPermission.CanOpen;
        }
    }

    /// <summary>
    /// Takes no view permission, so nothing in this class changes its visibility.
    /// </summary>
    internal sealed class AboutMenuItem : MenuItemViewModel
    {
        public AboutMenuItem(SplashDialog splashDialog)
            : base("About".TranslateUi(491))
        {
            SplashDialog = splashDialog;
        }

        private SplashDialog SplashDialog { get; }

        /// <summary>
        /// Each click creates and shows a new splash window through SplashDialog.Open.
        /// </summary>
        protected override void Execute()
        {
            SplashDialog.Open();
        }
    }

    internal sealed class OverviewMenuItem : PermissionMenuItem
    {
        public OverviewMenuItem(ModularView modularView, OverviewViewPermission viewPermission)
            : base("Overview".TranslateUi(2186), viewPermission)
        {
            ModularView = modularView;
        }

        private ModularView ModularView { get; }

        protected override void Execute()
        {
            ModularView.AddOrShow(ViewKeys.Overview);
        }
    }

    internal sealed class FloorplanMenuItem : PermissionMenuItem
    {
        public FloorplanMenuItem(ModularView modularView, FloorplanViewPermission viewPermission)
            : base("Floorplan".TranslateUi(10771), viewPermission)
        {
            ModularView = modularView;
        }

        private ModularView ModularView { get; }

        protected override void Execute()
        {
            // Opens the floorplan first and then the smoke operations view, so one click gives
            // both panes.
            ModularView.AddOrShow(ViewKeys.Floorplan);
            ModularView.AddOrShow(ViewKeys.SmokeOperations);
        }
    }

    internal sealed class SmokeControlMenuItem : PermissionMenuItem
    {
        /// <summary>
        /// Visibility comes from SmokeControlViewPermission.CanOpen, which depends on the user's
        /// point control; the license is checked only on click.
        /// </summary>
        public SmokeControlMenuItem(ModularView modularView, SmokeControlViewPermission viewPermission, KeyPermissions keyPermissions, IMessageDialog messageDialog)
            : base("Smoke Control".TranslateUi(7774), viewPermission)
        {
            ModularView = modularView;
            KeyPermissions = keyPermissions;
            MessageDialog = messageDialog;
        }

        private ModularView ModularView { get; }

        private KeyPermissions KeyPermissions { get; }

        private IMessageDialog MessageDialog { get; }

        protected override void Execute()
        {
            // Because this check runs only on click, an item can be visible and still refuse to
            // open on a key without UL control; Name supplies the caption of the message.
            if (!KeyPermissions.CanUlControl)
            {
                MessageDialog.OpenMessage("Feature unavailable due to licensing".Translate(10915), Name);
                return;
            }

            ModularView.AddOrShow(ViewKeys.SmokeControl);
        }
    }

    /// <summary>
    /// Shares SmokeControlViewPermission with the smoke control and device status items, so all
    /// three show and hide together.
    /// </summary>
    internal sealed class SmokeControlOperationMenuItem : PermissionMenuItem
    {
        public SmokeControlOperationMenuItem(ModularView modularView, SmokeControlViewPermission viewPermission, KeyPermissions keyPermissions, IMessageDialog messageDialog)
            : base(MLStrings.SmokeControlOperations, viewPermission)
        {
            ModularView = modularView;
            KeyPermissions = keyPermissions;
            MessageDialog = messageDialog;
        }

        private ModularView ModularView { get; }

        private KeyPermissions KeyPermissions { get; }

        private IMessageDialog MessageDialog { get; }

        protected override void Execute()
        {
            if (!KeyPermissions.CanUlControl)
            {
                MessageDialog.OpenMessage("Feature unavailable due to licensing".Translate(10915), Name);
                return;
            }

            ModularView.AddOrShow(ViewKeys.SmokeOperations);
        }
    }

    /// <summary>
    /// Same gating as the other smoke items; it opens the device-state view.
    /// </summary>
    internal sealed class SmokeControlDeviceStatusMenuItem : PermissionMenuItem
    {
        public SmokeControlDeviceStatusMenuItem(ModularView modularView, SmokeControlViewPermission viewPermission, KeyPermissions keyPermissions, IMessageDialog messageDialog)
            : base(MLStrings.SmokeControlDeviceStatus, viewPermission)
        {
            ModularView = modularView;
            KeyPermissions = keyPermissions;
            MessageDialog = messageDialog;
        }

        private ModularView ModularView { get; }

        private KeyPermissions KeyPermissions { get; }

        private IMessageDialog MessageDialog { get; }

        protected override void Execute()
        {
            if (!KeyPermissions.CanUlControl)
            {
                MessageDialog.OpenMessage("Feature unavailable due to licensing".Translate(10915), Name);
                return;
            }

            ModularView.AddOrShow(ViewKeys.SmokeControlDeviceStates);
        }
    }

    /// <summary>
    /// MacrosViewPermission sets CanOpen from the configure-system right alone, so visibility
    /// ignores the license and this click check blocks unlicensed use.
    /// </summary>
    internal sealed class MacrosMenuItem : PermissionMenuItem
    {
        public MacrosMenuItem(ModularView modularView, MacrosViewPermission viewPermission, KeyPermissions keyPermissions, IMessageDialog messageDialog)
            : base("Macros".TranslateUi(1190), viewPermission)
        {
            ModularView = modularView;
            KeyPermissions = keyPermissions;
            MessageDialog = messageDialog;
        }

        private ModularView ModularView { get; }

        private KeyPermissions KeyPermissions { get; }

        private IMessageDialog MessageDialog { get; }

        protected override void Execute()
        {
            if (!KeyPermissions.CanUlControl)
            {
                MessageDialog.OpenMessage("Feature unavailable due to licensing".Translate(10915), Name);
                return;
            }

            ModularView.AddOrShow(ViewKeys.Macros);
        }
    }

    /// <summary>
    /// Visible to users who meet the Monitor option of its login permission; there is no license
    /// check.
    /// </summary>
    internal sealed class AcknowledgedEventsMenuItem : PermissionMenuItem
    {
        public AcknowledgedEventsMenuItem(ModularView modularView, AcknowlegedEventsViewPermission viewPermission)
            : base("Acknowledged Events".TranslateUi(506), viewPermission)
        {
            ModularView = modularView;
        }

        private ModularView ModularView { get; }

        protected override void Execute()
        {
            ModularView.AddOrShow(ViewKeys.AcknowledgedEvents);
        }
    }

    /// <summary>
    /// Same Monitor-based visibility as the acknowledged events item, with no license check.
    /// </summary>
    internal sealed class NewEventsMenuItem : PermissionMenuItem
    {
        public NewEventsMenuItem(ModularView modularView, NewEventsViewPermission viewPermission)
            : base("New Events".TranslateUi(1259), viewPermission)
        {
            ModularView = modularView;
        }

        private ModularView ModularView { get; }

        protected override void Execute()
        {
            ModularView.AddOrShow(ViewKeys.NewEvents);
        }
    }

    /// <summary>
    /// Opens the navigation tree; like the other Monitor-based items, it has no license check.
    /// </summary>
    internal sealed class NavigationTreeMenuItem : PermissionMenuItem
    {
        public NavigationTreeMenuItem(ModularView modularView, NavigationViewPermission viewPermission)
            : base("Navigation Tree".TranslateUi(10789), viewPermission)
        {
            ModularView = modularView;
        }

        private ModularView ModularView { get; }

        protected override void Execute()
        {
            ModularView.AddOrShow(ViewKeys.NavigationTree);
        }
    }

    internal sealed class DccNodesMenuItem : PermissionMenuItem
    {
        /// <summary>
        /// Its label goes through Translate rather than TranslateUi, unlike most entries here.
        /// </summary>
        public DccNodesMenuItem(ModularView modularView, DccNodesViewPermission viewPermission)
            : base("DCC Node Control".Translate(6087), viewPermission)
        {
            ModularView = modularView;
        }

        private ModularView ModularView { get; }

        protected override void Execute()
        {
            ModularView.AddOrShow(ViewKeys.DccNodeList);
        }
    }

    /// <summary>
    /// Visibility comes from EmergencyAudioViewPermission.CanOpen, which uses the key's
    /// CanUlAudioPage, while this click check uses CanUlControl; each condition is evaluated on its
    /// own.
    /// </summary>
    internal sealed class EmergencyAudioGroupsMenuItem : PermissionMenuItem
    {
        public EmergencyAudioGroupsMenuItem(ModularView modularView, EmergencyAudioViewPermission viewPermission, KeyPermissions keyPermissions, IMessageDialog messageDialog)
            : base("Emergency Audio".TranslateUi(10159), viewPermission)
        {
            ModularView = modularView;
            KeyPermissions = keyPermissions;
            MessageDialog = messageDialog;
        }

        private ModularView ModularView { get; }

        private KeyPermissions KeyPermissions { get; }

        private IMessageDialog MessageDialog { get; }

        protected override void Execute()
        {
            if (!KeyPermissions.CanUlControl)
            {
                MessageDialog.OpenMessage("Feature unavailable due to licensing".Translate(10915), Name);
                return;
            }

            ModularView.AddOrShow(ViewKeys.EmergencyAudioGroups);
        }
    }

    internal sealed class GeneralAudioGroupsMenuItem : PermissionMenuItem
    {
        /// <summary>
        /// Visibility follows GeneralAudioViewPermission.CanOpen, which uses the key's
        /// CanAudioPage; opening still requires CanUlControl.
        /// </summary>
        public GeneralAudioGroupsMenuItem(ModularView modularView, GeneralAudioViewPermission viewPermission, KeyPermissions keyPermissions, IMessageDialog messageDialog)
            : base("General Audio".TranslateUi(10788), viewPermission)
        {
            ModularView = modularView;
            KeyPermissions = keyPermissions;
            MessageDialog = messageDialog;
        }

        private ModularView ModularView { get; }

        private KeyPermissions KeyPermissions { get; }

        private IMessageDialog MessageDialog { get; }

        protected override void Execute()
        {
            if (!KeyPermissions.CanUlControl)
            {
                MessageDialog.OpenMessage("Feature unavailable due to licensing".Translate(10915), Name);
                return;
            }

            ModularView.AddOrShow(ViewKeys.GeneralAudioGroups);
        }
    }

    /// <summary>
    /// SystemExplorerViewPermission passes ConfigureSystem for both options, so this entry follows
    /// the user's configure-system right.
    /// </summary>
    internal sealed class SystemExplorerMenuItem : PermissionMenuItem
    {
        public SystemExplorerMenuItem(ModularView modularView, SystemExplorerViewPermission viewPermission)
            : base("System Explorer".TranslateUi(6004), viewPermission)
        {
            ModularView = modularView;
        }

        private ModularView ModularView { get; }

        protected override void Execute()
        {
            ModularView.AddOrShow(ViewKeys.SystemExplorer);
        }
    }
}
