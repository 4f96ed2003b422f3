/*
 * Adds a menu entry, with translated text, whose availability comes from the armed/disarmed view
 * permission. Running it asks the modular view to add or show a view by key.
 */
using Matrix.Common;
using Matrix.Workstation.Users;
using Matrix.Workstation.ViewModels;
using Matrix.Workstation.Views;

namespace Matrix.Workstation
{
    #region Non-Shared Members

    internal sealed class ArmedDisarmedMenuItem : PermissionMenuItem
    {
        public ArmedDisarmedMenuItem(
            ModularView modularView,
            ArmedDisarmedViewPermission viewPermission)
            : base("Armed/Disarmed Points".TranslateUi(), viewPermission)
        {
            ModularView = modularView;
        }

        protected override void Execute()
        {
            // This key string must match the key the modular view uses for the armed/disarmed
            // pane.
            ModularView.AddOrShow("ArmedDisarmedEvents");
        }

        #region Non-Public Members

        private ModularView ModularView { get; }

        #endregion
    }

    #endregion
}
