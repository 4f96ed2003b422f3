/*
 * Builds the docking pane for the armed/disarmed points list. It hands the event-list pane factory
 * a translated title, a configuration that turns off the enable/disable menu and turns on the
 * armed/disarmed filter, the shared view permission, and the arm/disarm event cache as the list's
 * source.
 */
using Infragistics.Windows.DockManager;
using Matrix.Common;
using Matrix.Workstation.Users;
using Matrix.Workstation.ViewModels;
using Matrix.Workstation.Views;

namespace Matrix.Workstation
{
    #region Non-Shared Members

    internal sealed class ArmedDisarmedContentPaneFactory : IContentPaneFactory
    {
        public ArmedDisarmedContentPaneFactory(
			EventListPaneFactory eventListPaneFactory,
            ArmedDisarmedViewPermission viewPermission,
            ArmDisarmEventCache armDisarmEventCache)
        {
            EventListPaneFactory = eventListPaneFactory;
            ViewPermission = viewPermission;
            ArmDisarmEventCache = armDisarmEventCache;
        }

        #region Non-Public Members

        private EventListPaneFactory EventListPaneFactory { get; }

        private ArmedDisarmedViewPermission ViewPermission { get; }

        private ArmDisarmEventCache ArmDisarmEventCache { get; }

        /// <summary>
        /// The key argument is never read, so every key produces a pane with this same
        /// configuration and cache.
        /// </summary>
        public ContentPane Create(string key)
        {
            return EventListPaneFactory.Create(
                new EventListDisplayConfiguration(
                    "Armed/Disarmed Points".Translate(),
                    hasEnableDisableMenu: false,
                    hasArmedDisarmedFilter: true,
                    viewPermission: ViewPermission),
                ArmDisarmEventCache);
        }

        #endregion
    }

    #endregion
}
