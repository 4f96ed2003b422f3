/*
 * View models for the history report. They cover an immutable report configuration, the dialog
 * view model that edits it, and two trees that display a loaded HistoryReport: one by network,
 * node and device, and one by screen. The editor copies a configuration into bindable properties.
 * On Save it builds a fresh configuration in NewConfiguration before raising Exit; Cancel raises
 * Exit without setting it. Each tree raises a filter event when an item's events are to be viewed,
 * and its Dispose clears that event so subscribers are released.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Matrix.Common;
using Prism.Mvvm;

namespace Matrix.Workstation.History.ViewModels
{
	/// <summary>
	/// Immutable settings for one report run; every change builds a new instance rather than
	/// altering an existing one.
	/// </summary>
	internal sealed class HistoryReportViewConfiguration
	{
		public HistoryReportViewConfiguration(DateTime startDate,
		                            DateTime endDate,
		                            HistoryReportViewTreeMode tree,
		                            Boolean showAllDevices,
		                            IEnumerable<String> statusClasses)
		{
			StartDate = startDate;
			EndDate = endDate;
			Tree = tree;
			ShowAllDevices = showAllDevices;
			StatusClasses = statusClasses;
		}

		public DateTime StartDate { get; }
		public DateTime EndDate { get; }
		public HistoryReportViewTreeMode Tree { get; }
		public Boolean ShowAllDevices { get; }
		/// <summary>
		/// Names of the status classes to include, matched elsewhere by exact string equality.
		/// </summary>
		public IEnumerable<String> StatusClasses { get; }

		public enum HistoryReportViewTree
		{
			Points,
			Screen
		}
	}

	internal sealed class HistoryReportViewEditorViewModel : BindableBase
	{
		/// <summary>
		/// Each status class known to the accessor becomes a check box, checked when its name
		/// appears in the model. Names in the model that the accessor does not return are dropped
		/// at the next Save.
		/// </summary>
		public HistoryReportViewEditorViewModel(HistoryDataAccessor historyDataAccessor, HistoryReportViewConfiguration model)
		{
		    HistoryDataAccessor = historyDataAccessor;

			StatusClasses = new System.Collections.ObjectModel.ObservableCollection<StatusClassFilterViewModel>();

			SaveCommand = new DelegateCommand(Save);
			CancelCommand = new DelegateCommand(() => Exit?.Invoke(this, EventArgs.Empty));
			
			HistoryDataAccessor.GetStatusClasses().Select(sc => new StatusClassFilterViewModel(sc.Name) { IsChecked = model.StatusClasses.Any(sc2 => sc2 == sc.Name) }).ForEach(sc => StatusClasses.Add(sc));
			
			StartDate = model.StartDate;
			EndDate = model.EndDate;
			TreeMode = model.Tree;
			ShowAllDevices = model.ShowAllDevices;
		}

		public event EventHandler Exit;

		private HistoryDataAccessor HistoryDataAccessor { get; }
		/// <summary>
		/// Null until Save runs, so after the dialog closes the caller can tell a Save from a
		/// Cancel.
		/// </summary>
		public HistoryReportViewConfiguration NewConfiguration { get; private set; }

		public DateTime StartDate
		{
			get { return _startDate; }
			set { SetProperty(ref _startDate, value); }
		}
		private DateTime _startDate;

		public DateTime EndDate
		{
			get { return _endDate; }
			set { SetProperty(ref _endDate, value); }
		}
		private DateTime _endDate;

		public Boolean ShowAllDevices
		{
			get { return _showAllDevices; }
			set { SetProperty(ref _showAllDevices, value); }
		}
		private Boolean _showAllDevices;

		public System.Collections.ObjectModel.ObservableCollection<StatusClassFilterViewModel> StatusClasses { get; }

		public HistoryReportViewTreeMode TreeMode
		{
			get { return _treeMode; }
			set { SetProperty(ref _treeMode, value); }
		}
		private HistoryReportViewTreeMode _treeMode;

		public System.Windows.Input.ICommand SaveCommand { get; }
		public System.Windows.Input.ICommand CancelCommand { get; }

		/// <summary>
		/// The end date is stretched to the last second of its day so the whole chosen day is
		/// included. For example, an end date at 10:30 becomes 23:59:59 of that same day. The start
		/// date is kept as given.
		/// </summary>
		private void Save()
		{
			NewConfiguration = new HistoryReportViewConfiguration(
				   StartDate
				 , EndDate.Date.AddDays(1).AddSeconds(-1)
				 , TreeMode
				 , ShowAllDevices
				 , StatusClasses.Where(sc => sc.IsChecked).Select(sc => sc.Name).ToList());

			// Exit is raised only after NewConfiguration is assigned, so handlers already see the
			// new value.
			Exit?.Invoke(this, EventArgs.Empty);
		}
	}

	internal sealed class StatusClassFilterViewModel : BindableBase
	{
		public StatusClassFilterViewModel(String name)
		{
			Name = name;
		}

		public String Name { get; }

		public Boolean IsChecked
		{
			get { return _isChecked; }
			set { SetProperty(ref _isChecked, value); }
		}
		private Boolean _isChecked;
	}

	internal sealed class HistoryReportTreeViewModelFactory
	{
		public HistoryReportTreeViewModelFactory(WorkstationData workstationData)
		{
			WorkstationData = workstationData;
		}

		private WorkstationData WorkstationData { get; }

		public NetworkTreeHistoryReportViewModel CreateNetworkTreeViewModel(HistoryReport report, Boolean allDevicesVisible)
		{
			// Alias labels are used only when the workstation's device label format is Alias.
			return new NetworkTreeHistoryReportViewModel(report, allDevicesVisible, WorkstationData.DeviceLabelFormat.DeviceLabel == Common.DeviceDisplay.Alias);
		}

		public ScreenTreeHistoryReportViewModel CreateScreenTreeViewModel(HistoryReport report)
		{
			return new ScreenTreeHistoryReportViewModel(report);
		}
	}

	/// <summary>
	/// A three-level tree of networks, nodes and devices with their event counts, built once in the
	/// constructor. Enumerating it yields the top-level network items.
	/// </summary>
	internal sealed class NetworkTreeHistoryReportViewModel : IHistoryReportTreeViewModel, IEnumerable<HistoryReportTreeItemViewModel>, IDisposable
	{
		public List<HistoryReportTreeItemViewModel> Networks { get; } = new List<HistoryReportTreeItemViewModel>();

		public NetworkTreeHistoryReportViewModel(HistoryReport report, Boolean showAllDevices, Boolean useAliases)
		{
			ShowAllDevices = showAllDevices;
			UseAliases = useAliases;

			ViewEventsCommand = new DelegateCommand<HistoryReportTreeItemViewModel>(ViewEvents);

			Load(report);
		}

		public event EventHandler<DeviceAddress> NetworkItemFiltered;

		private Boolean ShowAllDevices { get; }
		private Boolean UseAliases { get; }
		public DelegateCommand<HistoryReportTreeItemViewModel> ViewEventsCommand { get; }

		/// <summary>
		/// Walks up from the selection to find its network, node and device. A device yields all
		/// three, a node yields itself and its network with no device, and a network yields only
		/// itself. Any other item, such as a screen item, finds no network and raises nothing.
		/// </summary>
		private void ViewEvents(HistoryReportTreeItemViewModel selection)
		{
			var deviceStat = selection as DeviceTreeItemViewModel;
			var nodeStat = deviceStat?.Parent ?? selection as NodeTreeItemViewModel;
			var networkStat = nodeStat?.Parent ?? selection as NetworkTreeItemViewModel;

			if (networkStat != null)
			    NetworkItemFiltered?.Invoke(this, new DeviceAddress(networkStat.Id, nodeStat?.Address, deviceStat?.Address));
		}

		/// <summary>
		/// Each level is filtered on its own: unless ShowAllDevices is set, items with zero events
		/// are left out. So a node with events can appear even when none of its devices have any.
		/// Items are sorted by the same text they display.
		/// </summary>
		private void Load(HistoryReport report)
		{
			foreach (var networkStat in report.NetworkEventStatistics.Where(n => ShowAllDevices || n.EventCount > 0).OrderBy(n => n.Name))
			{
				var network = new NetworkTreeItemViewModel(
					  networkStat.Name
					, networkStat.EventCount
					, networkStat.MostRecentEvent
					, networkStat.Id);

				// With aliases on, a node is labelled and sorted by its alias. If the alias is
				// empty, DefaultIfEmpty substitutes the address.
				foreach (var nodeStat in networkStat.Nodes.Where(n => ShowAllDevices || n.EventCount > 0).OrderBy(n => UseAliases ? n.Alias.DefaultIfEmpty(n.Address) : n.Address))
				{
					var node = new NodeTreeItemViewModel(
						  UseAliases ? nodeStat.Alias.DefaultIfEmpty(nodeStat.Address) : nodeStat.Address
						, nodeStat.EventCount
						, nodeStat.MostRecentEvent
						, nodeStat.Address
						, network);

					// For devices, the description plays the alias role, again falling back to the
					// address.
					foreach (var deviceStat in nodeStat.Devices.Where(d => ShowAllDevices || d.EventCount > 0).OrderBy(d => UseAliases ? d.Description.DefaultIfEmpty(d.Address) : d.Address))
					{
						var device = new DeviceTreeItemViewModel(
							  UseAliases ? deviceStat.Description.DefaultIfEmpty(deviceStat.Address) : deviceStat.Address
							, deviceStat.EventCount
							, deviceStat.MostRecentEvent
							, deviceStat.Address
							, node);

						node.Children.Add(device);
					}

					network.Children.Add(node);
				}

				Networks.Add(network);
			}
		}

		public IEnumerator<HistoryReportTreeItemViewModel> GetEnumerator() => Networks.GetEnumerator();

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

		/// <summary>
		/// Clearing the event detaches every subscriber, including the relay lambda attached when
		/// the tree is created for a report.
		/// </summary>
		public void Dispose()
		{
			NetworkItemFiltered = null;
		}
	}

	/// <summary>
	/// A tree of screens and subscreens that mirrors the report's screen statistics. Unlike the
	/// network tree, it is not filtered by event count.
	/// </summary>
	internal sealed class ScreenTreeHistoryReportViewModel : IHistoryReportTreeViewModel, IEnumerable<HistoryReportTreeItemViewModel>, IDisposable
	{
		public List<HistoryReportTreeItemViewModel> Screens { get; } = new List<HistoryReportTreeItemViewModel>();

		public ScreenTreeHistoryReportViewModel(HistoryReport report)
		{
			ViewEventsCommand = new DelegateCommand<HistoryReportTreeItemViewModel>(ViewEvents);

			Load(report);
		}

		public event EventHandler<String> ScreenPathFiltered;
		public DelegateCommand<HistoryReportTreeItemViewModel> ViewEventsCommand { get; }

		/// <summary>
		/// Builds a backslash-separated path from the root down to the selected screen by
		/// prepending each name with a separator, then removing the leading separator. For screen B
		/// under root A, the builder holds \B, then \A\B, then A\B. Selections of other types raise
		/// nothing.
		/// </summary>
		private void ViewEvents(HistoryReportTreeItemViewModel selection)
		{
			if (selection is ScreenTreeItemViewModel screen)
			{
				var screenPath = new System.Text.StringBuilder();

				while (screen != null)
				{
					screenPath.Insert(0, screen.Name).Insert(0, @"\");

					screen = screen.Parent;
				}
				screenPath.Remove(0, 1);

				ScreenPathFiltered?.Invoke(this, screenPath.ToString());
			}
		}

		/// <summary>
		/// The report supplies one root screen, so this tree always has exactly one top-level item.
		/// </summary>
		private void Load(HistoryReport report)
		{
			Screens.Add(AddScreen(report.ScreenEventStatistics, null));
		}

		/// <summary>
		/// Recurses depth-first and gives each child a link to its parent, so ViewEvents can
		/// rebuild the path upward.
		/// </summary>
		private static ScreenTreeItemViewModel AddScreen(HistoryReport.Screen screenStat, ScreenTreeItemViewModel parent)
		{
			var screenView = new ScreenTreeItemViewModel(screenStat.Name, screenStat.EventCount, screenStat.MostRecentEvent, parent);

			foreach (var subscreenStat in screenStat.Screens)
			{
				screenView.Children.Add(AddScreen(subscreenStat, screenView));
			}
			return screenView;
		}
		
		public IEnumerator<HistoryReportTreeItemViewModel> GetEnumerator() => Screens.GetEnumerator();

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

		public void Dispose()
		{
			ScreenPathFiltered = null;
		}
	}

	/// <summary>
	/// Row data shared by every tree item. Children are added by the tree builders after
	/// construction.
	/// </summary>
	internal class HistoryReportTreeItemViewModel
	{
		public ICollection<HistoryReportTreeItemViewModel> Children { get; } = new List<HistoryReportTreeItemViewModel>();

		public HistoryReportTreeItemViewModel(String name, Int32 eventCount, DateTime? mostRecent)
		{
			// A missing most-recent time becomes an empty string. Otherwise it is formatted with
			// DateTime.ToString, which uses the current culture.
			MostRecentEvent = mostRecent?.ToString() ?? String.Empty;
			EventCount = eventCount;
			Name = name;
		}

		public String Name { get; }
		public Int32 EventCount { get; }
		public String MostRecentEvent { get; }
	}

	internal sealed class NetworkTreeItemViewModel : HistoryReportTreeItemViewModel
	{
		/// <summary>
		/// Network id placed in the DeviceAddress when this network's events are viewed.
		/// </summary>
		public Int32 Id { get; }

		public NetworkTreeItemViewModel(String name, Int32 eventCount, DateTime? mostRecent, Int32 id)
			: base(name, eventCount, mostRecent)
		{
			Id = id;
		}
	}

	internal sealed class NodeTreeItemViewModel : HistoryReportTreeItemViewModel
	{
		/// <summary>
		/// The raw node address, kept separate from Name, which may hold an alias instead.
		/// </summary>
		public String Address { get; }
		public NetworkTreeItemViewModel Parent { get; }

		public NodeTreeItemViewModel(String name, Int32 eventCount, DateTime? mostRecent, String address, NetworkTreeItemViewModel parent)
			: base(name, eventCount, mostRecent)
		{
			Address = address;
			Parent = parent;
		}
	}

	internal sealed class DeviceTreeItemViewModel : HistoryReportTreeItemViewModel
	{
		/// <summary>
		/// The raw device address; Name may hold the description instead.
		/// </summary>
		public String Address { get; }
		public NodeTreeItemViewModel Parent { get; }

		public DeviceTreeItemViewModel(String name, Int32 eventCount, DateTime? mostRecent, String address, NodeTreeItemViewModel parent)
			: base(name, eventCount, mostRecent)
		{
			Address = address;
			Parent = parent;
		}
	}

	internal sealed class ScreenTreeItemViewModel : HistoryReportTreeItemViewModel
	{
		public ScreenTreeItemViewModel Parent { get; }

		public ScreenTreeItemViewModel(String name, Int32 eventCount, DateTime? mostRecent, ScreenTreeItemViewModel parent)
			: base(name, eventCount, mostRecent)
		{
			Parent = parent;
		}
	}
}
