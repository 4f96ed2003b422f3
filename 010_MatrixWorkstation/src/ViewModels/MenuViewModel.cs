/*
 * Holds the main menu as an observable list of categories. The constructor only wires up events
 * and a load command. The categories and their items are built when LoadCommand runs: each item
 * comes from the view model locator, and fresh separators go between groups. Watching the
 * categories' property changes keeps at most one category selected at a time.
 */
using Infragistics.Collections;
using Matrix.Common;
using Matrix.Common.Ui;
using Matrix.Workstation.Users;

namespace Matrix.Workstation.ViewModels
{
    internal sealed class MenuViewModel : ObservableCollectionExtended<MenuCategoryViewModel>
    {
        public MenuViewModel(ViewModelLocator viewModelLocator)
        {
            ViewModelLocator = viewModelLocator;

            // Subscribed before any category exists, so categories added later by Load are
            // covered.
            ItemPropertyChanged += OnItemPropertyChanged;

            LoadCommand = new DelegateCommand(Load);
        }

        private ViewModelLocator ViewModelLocator { get; }

        public System.Windows.Input.ICommand LoadCommand { get; }

        /// <summary>
        /// Each run appends six categories; nothing clears categories added by an earlier run.
        /// </summary>
        private void Load()
        {
            // Each caption passes through Translate with its own number. Items come from the
            // locator by type, and the category drops any null result. Each category then works
            // out its separator visibility from the neighbouring items.
            AddRange(new[]
            {
                new MenuCategoryViewModel("File".Translate(2139),
                    ViewModelLocator.Get<UserLoginMenuItem>(),
                    ViewModelLocator.Get<History.HistoryEntryCommand>(),
                    ViewModelLocator.Get<EventPrintMenuItem>(),
                    ViewModelLocator.Get<PCMonitor.ApplicationSuiteMenuItem>(),
                    new MenuSeparatorViewModel(),
                    ViewModelLocator.Get<PCMonitor.BackupMenuItem>(),
                    ViewModelLocator.Get<PCMonitor.RestoreMenuItem>(),
                    ViewModelLocator.Get<PCMonitor.CompactAndRepairMenuItem>(),
                    ViewModelLocator.Get<DataImport.SystemImportMenuItem>(),
                    ViewModelLocator.Get<PCMonitor.ExportMenuItem>(),
                    new MenuSeparatorViewModel(),
                    ViewModelLocator.Get<ExitMenuItem>()),
                new MenuCategoryViewModel("View".Translate(5019),
                    ViewModelLocator.Get<History.HistoryMenuItem>(),
                    ViewModelLocator.Get<SystemExplorerMenuItem>(),
                    ViewModelLocator.Get<BackgroundActivationsMenuItem>(),
                    ViewModelLocator.Get<ArmedDisarmedMenuItem>(),
                    ViewModelLocator.Get<WalkTestPointsMenuItem>(),
                    ViewModelLocator.Get<TestMonitoringMenuItem>(),
                    ViewModelLocator.Get<SecurityLogMenuItem>(),
                    new MenuSeparatorViewModel(),
                    ViewModelLocator.Get<OverviewMenuItem>(),
                    ViewModelLocator.Get<NavigationTreeMenuItem>(),
                    ViewModelLocator.Get<NewEventsMenuItem>(),
                    ViewModelLocator.Get<AcknowledgedEventsMenuItem>(),
                    ViewModelLocator.Get<FloorplanMenuItem>(),
                    ViewModelLocator.Get<EmergencyAudioGroupsMenuItem>(),
                    ViewModelLocator.Get<GeneralAudioGroupsMenuItem>(),
                    ViewModelLocator.Get<MacrosMenuItem>(),
                    ViewModelLocator.Get<DccNodesMenuItem>(),
                    ViewModelLocator.Get<SmokeControlMenuItem>(),
                    ViewModelLocator.Get<SmokeControlOperationMenuItem>(),
                    ViewModelLocator.Get<SmokeControlDeviceStatusMenuItem>(),
                    new MenuSeparatorViewModel(),
                    ViewModelLocator.Get<ResetLayoutMenuItem>()),
                new MenuCategoryViewModel("Action".Translate(3559),
                    ViewModelLocator.Get<ExternalApplications.VeriFireToolsMenuItem>(),
                    ViewModelLocator.Get<ExternalApplications.VeriFire1020MenuItem>(),
                    ViewModelLocator.Get<Signs.SignMenuItem>()),
                new MenuCategoryViewModel("Configure".Translate(2748),
                    ViewModelLocator.Get<ExternalApplications.ConfigurationToolMenuItem>(),
                    ViewModelLocator.Get<NodeControl.ControlProfilesMenuItem>(),
                    ViewModelLocator.Get<MonitoringProfilesMenuItem>(),
                    ViewModelLocator.Get<NetLogic.NetLogicMenuItem>(),
                    ViewModelLocator.Get<OptionsMenuItem>(),
                    ViewModelLocator.Get<TestMonitoringConfigurationMenuItem>()),
                new MenuCategoryViewModel("Advanced Diagnostics".Translate(10767),
                    ViewModelLocator.Get<Client.ClientDebugMenuItem>(),
                    ViewModelLocator.Get<Client.ClearEventsMenuItem>(),
                    ViewModelLocator.Get<Diagnostic.AdvancedDiagnosticsExitMenuItem>()),
                new MenuCategoryViewModel("Help".Translate(5034),
                    ViewModelLocator.Get<AboutMenuItem>(),
                    ViewModelLocator.Get<PCMonitor.SecureWindowsMenuItem>(),
                    ViewModelLocator.Get<PCMonitor.PCReportMenuItem>(),
                    ViewModelLocator.Get<Diagnostic.AdvancedDiagnosticsMenuItem>())
            });
        }

        private void OnItemPropertyChanged(object sender, ItemPropertyChangedEventArgs e)
        {
            // Only a category turning selected acts here. The deselections below raise this event
            // again with IsSelected false, and those stop at this check.
            if (e.PropertyName == nameof(MenuCategoryViewModel.IsSelected) && ((MenuCategoryViewModel)e.Item).IsSelected)
            {
                // Every category is set to whether it is the one just selected, so selecting a
                // second category clears the first. The selected one keeps true, and SetProperty
                // ignores that unchanged value.
                this.ForEach(category => category.IsSelected = e.Item == category);
            }
        }
    }
}
