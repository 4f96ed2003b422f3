/*
 * Adds an "Options..." menu entry gated by the options view permission. Running it asks the
 * modular view to add or show the view keyed "Options".
 */
using Matrix.Common;
using Matrix.Workstation.Views;

namespace Matrix.Workstation
{
    #region Non-Shared Members

    internal sealed class OptionsMenuItem : PermissionMenuItem
    {
        public OptionsMenuItem(
            ModularView modularView,
            OptionsViewPermission viewPermission)
            : base("Options...".TranslateUi(), viewPermission)
        {
            ModularView = modularView;
        }

        protected override void Execute()
        {
            ModularView.AddOrShow("Options");
        }

        #region Non-Public Members

        private ModularView ModularView { get; }

        #endregion
    }

    #endregion
}
