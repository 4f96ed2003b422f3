/*
 * Saves and restores the main window's docking layout per signed-in user, choosing the
 * multi-monitor or single-monitor XML slot in WorkstationData from the key permissions. User
 * changes arrive on the UI thread, and each one saves the outgoing user's layout before loading
 * the stored one. Only users who can configure the system get their layout saved. SaveFinal stops
 * any further user-driven reloads at shutdown.
 */
using System;
using System.Reactive.Linq;
using System.Windows;
using Matrix.Common;
using Matrix.Workstation.Users;
using Matrix.Workstation.Views;
using Prism.Events;

namespace Matrix.Workstation
{
    /// <summary>
    /// Provides methods for loading and saving the layouts for the docking structure of the main application.
    /// </summary>
    internal sealed class LayoutManager : IDisposable
    {
        public LayoutManager(IEventAggregator eventAggregator, WorkstationData workstationData, KeyPermissions keyPermissions, DefaultLayoutFactory defaultLayoutFactory, ModularView modularView)
        {
            EventAggregator = eventAggregator;
            WorkstationData = workstationData;
            KeyPermissions = keyPermissions;
            DefaultLayoutFactory = defaultLayoutFactory;
            ModularView = modularView;
            // SubscribeUi delivers each user on the dispatcher, so OnUserChanged runs on the UI
            // thread, where ModularView can be touched.
            UserSubscription = EventAggregator.GetEvent<UserChangedEvent>()
                .Select(e => e.User)
                .SubscribeUi(OnUserChanged);
        }

        private WorkstationData WorkstationData { get; }
        private IEventAggregator EventAggregator { get; }
        private ModularView ModularView { get; }
        private KeyPermissions KeyPermissions { get; }
        private DefaultLayoutFactory DefaultLayoutFactory { get; }

        private User CurrentUser { get; set; }
        private bool IsShutdown { get; set; }
        private IDisposable UserSubscription { get; }

        public void Reset()
        {
            if (CurrentUser.Permissions.CanConfigureSystem)
            {
                // To wait for pending prism user changes events
                Application.Current.InvokeUiIdle(() =>
                {
                    ModularView.Load(DefaultLayoutFactory.Create());
                });
            }
        }

        public void SaveFinal()
        {
            // The flag is set and the subscription dropped before the final save, so a user change
            // that is still queued cannot reload a layout over the panes being closed.
            IsShutdown = true;
            UserSubscription.Dispose();
            TrySaveLayout();
            ModularView.CloseLoadedPanes();
        }

        private void OnUserChanged(User user)
        {
            if (!IsShutdown)
            {
                // Saving runs before CurrentUser is replaced, so it checks the outgoing user's
                // permission and stores the layout that user was working in.
                TrySaveLayout();
                LoadLayout();
                CurrentUser = user;
            }
        }

        private void TrySaveLayout()
        {
            if ((CurrentUser?.Permissions.CanConfigureSystem ?? false))
            {
                if (KeyPermissions.CanUseMultiMonitor)
                {
                    WorkstationData.MultiLayoutXml = ModularView.Serialize();
                }
                else
                {
                    // Floating panes are closed before serializing, so the single-monitor XML
                    // holds no floating panes.
                    ModularView.CloseFloatingPanes();
                    WorkstationData.SingleLayoutXml = ModularView.Serialize();
                }
            }
        }

        private void LoadLayout()
        {
            var layoutXml = KeyPermissions.CanUseMultiMonitor ? WorkstationData.MultiLayoutXml : WorkstationData.SingleLayoutXml;
            ModularView.Load(layoutXml, DefaultLayoutFactory.Create);
        }

        public void Dispose()
        {
            // No unsubscribing here since we'll just use the object until the app is closed
        }
    }
}
