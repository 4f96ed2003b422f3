/*
 * Holds one floorplan screen: its icons in the order they were added, plus lookup tables for the
 * devices, nodes and navigation screens those icons point to. AddIcon is the only way to fill
 * these tables, so a device, node or navigation screen can be found only if some added icon refers
 * to it. Each Get method returns null for a key it does not hold.
 */
using System;
using System.Collections.Generic;
using Matrix.Common;

namespace Matrix.Workstation.ViewModels
{
	internal sealed class FloorplanScreenViewModel
	{
		private readonly List<FloorplanIconViewModel> _icons = new List<FloorplanIconViewModel>();
		private readonly Dictionary<string, FloorplanDeviceViewModel> _devices = new Dictionary<string, FloorplanDeviceViewModel>(StringComparer.Ordinal);
		private Dictionary<string, FloorplanNodeViewModel> Nodes { get; } = new Dictionary<string, FloorplanNodeViewModel>(StringComparer.Ordinal);

		private Dictionary<int, FloorplanNavigationScreenViewModel> NavigationScreens { get; } = new Dictionary<int, FloorplanNavigationScreenViewModel>();

		public FloorplanScreenViewModel(int id, string backgroundFile, string backgroundElementsFile)
		{
			Id = id;
			BackgroundFile = backgroundFile;
			BackgroundElementsFile = backgroundElementsFile;
		}

		public int Id { get; }

		public string BackgroundFile { get; }
		public string BackgroundElementsFile { get; }

		public IEnumerable<FloorplanIconViewModel> Icons => _icons;

		public IEnumerable<FloorplanDeviceViewModel> Devices => _devices.Values;

		public void AddIcon(FloorplanIconViewModel icon)
		{
			_icons.Add(icon);
			if (icon.Device != null)
			{
				// TryAdd keeps the first entry for a key, so several icons for the same device
				// share one entry. An icon that carries a device must also carry a non-null Node,
				// because the next line reads its Key.
				_devices.TryAdd(icon.Device.Key, icon.Device);
				Nodes.TryAdd(icon.Device.Node.Key, icon.Device.Node);
			}
			if (icon.NavigationScreen != null)
			{
				NavigationScreens.TryAdd(icon.NavigationScreen.Id, icon.NavigationScreen);
			}
		}

		public FloorplanDeviceViewModel GetDevice(string key)
		{
			return _devices.GetValueOrDefault(key, null);
		}

		public FloorplanNodeViewModel GetNode(string key)
		{
			return Nodes.GetValueOrDefault(key, null);
		}

		public FloorplanNavigationScreenViewModel GetNavigationScreen(int id)
		{
			return NavigationScreens.GetValueOrDefault(id, null);
		}
	}
}
