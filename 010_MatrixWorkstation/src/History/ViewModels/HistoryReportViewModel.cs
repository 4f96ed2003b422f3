/*
 * Drives the history report page. Load creates a default configuration on first use and generates
 * the report. CreateReport opens the editor with dates clamped to the allowed range and, if the
 * user saved, regenerates with the new configuration. GenerateReport loads the report, fills the
 * status class and most-active device lists, rebuilds both trees, and relays their filter events
 * as ScreenPathFilterApplied and NetworkFilterApplied. Clear cancels loading and empties the bound
 * lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Matrix.Common;
using Prism.Mvvm;

namespace Matrix.Workstation.History.ViewModels
{
	internal sealed class HistoryReportControlViewModel : BindableBase
	{
		public HistoryReportControlViewModel(HistoryReportLoader historyReportLoader, HistoryReportTreeViewModelFactory treeViewModelFactory, HistoryDataAccessor historyDataAccessor, DialogService dialogService)
		{
		    HistoryReportLoader = historyReportLoader;
			TreeViewModelFactory = treeViewModelFactory;
			HistoryDataAccessor = historyDataAccessor;
			DialogService = dialogService;

			CreateReportCommand = new DelegateCommand(CreateReport);
		}

		public event EventHandler<String> ScreenPathFilterApplied;
		public event EventHandler<DeviceAddress> NetworkFilterApplied;

		private static DateTime MinimumDate { get; } = new DateTime(2000, 1, 1);
		/// <summary>
		/// One second before the end of today, recomputed on every read so it follows the current
		/// date.
		/// </summary>
		private static DateTime MaximumDate => DateTime.Now.Date.AddDays(1).AddSeconds(-1);
		private HistoryDataAccessor HistoryDataAccessor { get; }
		private HistoryReportLoader HistoryReportLoader { get; }
		private HistoryReportTreeViewModelFactory TreeViewModelFactory { get; }
		private HistoryReportViewConfiguration ReportConfiguration { get; set; }
		private NetworkTreeHistoryReportViewModel NetworkTree { get; set; }
		private ScreenTreeHistoryReportViewModel ScreenTree { get; set; }
		private DialogService DialogService { get; }

		public IHistoryReportTreeViewModel Tree
		{
			get { return _tree; }
			private set { SetProperty(ref _tree, value); }
		}
		private IHistoryReportTreeViewModel _tree;

		public IEnumerable<StatusClassViewModel> StatusClasses
		{
			get { return _statusClasses; }
			private set { SetProperty(ref _statusClasses, value); }
		}
		private IEnumerable<StatusClassViewModel> _statusClasses;

		public IEnumerable<ActiveDeviceViewModel> MostActiveDevices
		{
			get { return _mostActiveDevices; }
			private set { SetProperty(ref _mostActiveDevices, value); }
		}
		private IEnumerable<ActiveDeviceViewModel> _mostActiveDevices;

		public String StartDate
		{
			get { return _startDate; }
			private set { SetProperty(ref _startDate, value); }
		}
		private String _startDate;

		public String EndDate
		{
			get { return _endDate; }
			private set { SetProperty(ref _endDate, value); }
		}
		private String _endDate;

		public System.Windows.Input.ICommand CreateReportCommand { get; }

		/// <summary>
		/// Expects ReportConfiguration to be set already, which Load does first. An out-of-range
		/// start becomes MinimumDate and an out-of-range end becomes MaximumDate, whichever side of
		/// the range each falls on.
		/// </summary>
		private void CreateReport()
		{
			var configuration = new HistoryReportViewConfiguration(
				  ReportConfiguration.StartDate.IsDateInRange(MinimumDate, MaximumDate) ? ReportConfiguration.StartDate : MinimumDate
				, ReportConfiguration.EndDate.IsDateInRange(MinimumDate, MaximumDate) ? ReportConfiguration.EndDate : MaximumDate
				, ReportConfiguration.Tree
				, ReportConfiguration.ShowAllDevices
				, ReportConfiguration.StatusClasses);

			var model = new HistoryReportViewEditorViewModel(HistoryDataAccessor, configuration);

			DialogService.EditHistoryReport(model);

			// NewConfiguration is set only by the editor's Save, so a cancelled dialog leaves the
			// current report as it is.
			if (model.NewConfiguration != null)
			{
				ReportConfiguration = model.NewConfiguration;

				GenerateReport();
			}
		}

		private void GenerateReport()
		{
			var report = HistoryReportLoader.Load(ReportConfiguration);

			// With no report, the previous lists and trees stay on screen.
			if (report == null)
				return;

			MostActiveDevices = report.ActiveDeviceStatistics.Select(device => new ActiveDeviceViewModel(device.Node.Network.Name, device.Node.Address, device.Address)).ToList();

			// An exact-name lookup supplies each status class's English name and colour. A class
			// the accessor does not know gets no English name and a white colour.
			var statusClassMap = HistoryDataAccessor.GetStatusClasses().ToDictionary(s => s.Name, StringComparer.Ordinal);
			// Only status classes selected in the configuration are listed.
			StatusClasses = report.StatusClassStatistics.Where(sc => ReportConfiguration.StatusClasses.Any(name => name == sc.Name)).Select(sc => new StatusClassViewModel(sc.Name, statusClassMap.GetValueOrDefault(sc.Name)?.EnglishName, statusClassMap.GetValueOrDefault(sc.Name)?.Color.ToColor() ?? Colors.White, sc.EventCount, sc.MostRecentEvent?.ToString(System.Globalization.CultureInfo.CurrentCulture) ?? String.Empty)).ToList();

			// The old trees are disposed first so their filter events no longer reach this view
			// model's relays.
			NetworkTree?.Dispose();
			ScreenTree?.Dispose();

			NetworkTree = TreeViewModelFactory.CreateNetworkTreeViewModel(report, ReportConfiguration.ShowAllDevices);
			NetworkTree.NetworkItemFiltered += (sender, e) => NetworkFilterApplied?.Invoke(this, e);

			ScreenTree = TreeViewModelFactory.CreateScreenTreeViewModel(report);
			ScreenTree.ScreenPathFiltered += (sender, e) => ScreenPathFilterApplied?.Invoke(this, e);

			// Both trees are always built; the configured mode only picks which one is shown.
			Tree = ReportConfiguration.Tree == HistoryReportViewTreeMode.Points ? (IHistoryReportTreeViewModel)NetworkTree : ScreenTree;

			// The displayed dates use the same clamping as CreateReport.
			StartDate = (ReportConfiguration.StartDate.IsDateInRange(MinimumDate, MaximumDate) ? ReportConfiguration.StartDate : MinimumDate).ToShortDateString();
			EndDate = (ReportConfiguration.EndDate.IsDateInRange(MinimumDate, MaximumDate) ? ReportConfiguration.EndDate : MaximumDate).ToShortDateString();
		}

		public void Load()
		{
			// The first-run default spans seven days back from the end of today. It uses the
			// points tree, shows only items with events, and selects every known status class.
			if (ReportConfiguration == null)
			    ReportConfiguration = new HistoryReportViewConfiguration(MaximumDate.AddDays(-7), MaximumDate, HistoryReportViewTreeMode.Points, false, HistoryDataAccessor.GetStatusClasses().Select(sc => sc.Name).ToList());

			GenerateReport();
		}

		/// <summary>
		/// Stops a pending load and empties the bound lists. ReportConfiguration is kept, so the
		/// next Load reuses it.
		/// </summary>
		public void Clear()
		{
			HistoryReportLoader?.Cancel();
			Tree = null;
			MostActiveDevices = null;
			StatusClasses = null;
		}
	}

	internal sealed class ActiveDeviceViewModel
	{
		public ActiveDeviceViewModel(String network, String node, String device)
		{
			Network = network;
			Node = node;
			Device = device;
		}

		public String Device { get; }
		public String Node { get; }
		public String Network { get; }
	}

	internal sealed class StatusClassViewModel
	{
		public StatusClassViewModel(String name, String englishName, Color color, Int32 eventCount, String mostRecentEvent)
		{
			Name = name;
			Color = color;
			EnglishName = englishName;
			MostRecentEvent = mostRecentEvent;
			EventCount = eventCount;
		}

		public String Name { get; }
		public String EnglishName { get; }
		public Color Color { get; }
		public Int32 EventCount { get; }
		public String MostRecentEvent { get; }
	}
}
