/*
 * Menu entry that opens the control profiles pane, with its availability following
 * ControlProfilesViewPermission.
 */
using Matrix.Workstation.Views;

using static Matrix.Common.TranslatorExtensions;

namespace Matrix.Workstation.NodeControl
{
    internal sealed class ControlProfilesMenuItem : PermissionMenuItem
    {
        public ControlProfilesMenuItem(ModularView modularView, ControlProfilesViewPermission viewPermission)
            : base("Control Profiles".TranslateUi(), viewPermission)
        {
            ModularView = modularView;
        }

        private ModularView ModularView { get; }

        protected override void Execute()
        {
            // The key must match the one NodeControlModule registers in the content pane catalog.
            ModularView.AddOrShow("ControlProfiles");
        }
    }
}
