/*
 * Connects event aggregator messages to the floorplan's screen loading, icon selection and zoom.
 * Load subscribes to screen selection, device info requests and device focus changes, then loads
 * the screen tree. Close disposes those subscriptions. A device focus change goes through the
 * tree's select command, which publishes ScreenSelectedEvent; that event then loads the screen
 * here through OnScreenSelectionChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Input;
using Matrix.Common;
using Matrix.Common.Ui.ViewModels;
using Matrix.Workstation.Client;
using Matrix.Workstation.Commands;

namespace Matrix.Workstation.ViewModels
{
	internal sealed class FloorplanViewModel : FloorplanViewModelBase
	{
		public FloorplanViewModel(IMatrixDataCache matrixDataCache, IMatrixFileSystem fileSystem, ScreenTree screenTreeModel, IEventAggregator eventAggregator, WorkstationData workstationData, ScreenTreeViewModel screenTree, MacroExecuter macroExecuter, DeviceContextMenuViewModelFactory deviceContextMenuViewModelFactory, FloorplanPrintCommand printCommand, NfnAudioPagingDialogLauncher nfnAudioPagingDialogLauncher, ViewPermission viewPermission, SmokeControlIcons smokeControlIcons, ClientLocalEventCache clientLocalEventCache)
			: base(matrixDataCache, fileSystem, screenTreeModel, eventAggregator, workstationData, macroExecuter, deviceContextMenuViewModelFactory, nfnAudioPagingDialogLauncher, viewPermission, smokeControlIcons, clientLocalEventCache)
		{
			ScreenTree = screenTree;
			PrintCommand = printCommand;
		}

		/// <summary>
		/// Stays null until Load runs, which is why Close uses a null-conditional call.
		/// </summary>
		private IEnumerable<IDisposable> Subscriptions { get; set; }

		protected override void Load()
		{
			base.Load();

			IDisposable screenSelectedSubscription = EventAggregator.GetEvent<ScreenSelectedEvent>().Select(e => e.ScreenId).Subscribe(OnScreenSelectionChanged);

			Subscriptions = new List<IDisposable>
			{
				screenSelectedSubscription,
				EventAggregator.GetEvent<DeviceInfoRequestedEvent>().Subscribe(OnDeviceInfoRequested),
				EventAggregator.GetEvent<DeviceFocusChangedEvent>().Select(e => e.Device).Subscribe(OnDeviceFocusChangedEvent)
			};

			ScreenTree.Load();

			if (ScreenTree.SelectedScreen != null)
			{
				// Shows the tree's current selection even if ScreenTree.Load publishes no
				// ScreenSelectedEvent.
				OnScreenSelectionChanged(ScreenTree.SelectedScreen.Id);
			}
		}

		protected override void Close()
		{
			base.Close();

			// The ScreenSelectedEvent and device subscriptions are all disposed here.
			Subscriptions?.ForEach(s => s.Dispose());
		}

		public FloorplanPrintCommand PrintCommand { get; }

		public ScreenTreeViewModel ScreenTree { get; }

		private void OnDeviceInfoRequested(DeviceInfoRequestedEvent e)
		{
			// Every icon is deselected first, so at most one icon is selected afterwards, and a
			// request with no device just clears the selection.
			Screen?.Icons.ForEach(i => i.IsSelected = false);

			if (e.Device != null)
			{
				FloorplanIconViewModel icon = Screen?.Icons.FirstOrDefault(i => i.Device != null && i.Device.Key == e.Device.Key);

				if (icon != null)
				{
					icon.IsSelected = true;
				}
			}
		}

		private void OnDeviceFocusChangedEvent(IDevice device)
		{
			if (device != null)
			{
				// Takes the first screen of the device's first icon, and falls back to 0 when the
				// device has no icons or the icon has no screens; ids of 0 or less are ignored
				// below.
				int id = device.Icons.FirstOrDefault()?.Screens.FirstOrDefault()?.Screen.Id ?? 0;

				if (id > 0)
				{
					// Selecting through the tree keeps its history and ancestry in step, and its
					// ScreenSelectedEvent is what reloads the floorplan.
					ScreenTree.SelectScreenCommand.Execute(id);

					FloorplanIconViewModel icon = Screen.Icons.FirstOrDefault(i => i.Device != null && i.Device.Key == device.Key);

					if (icon != null)
					{
						OnFloorplanZoomIcon(icon);
					}
				}
			}
		}

		private void OnScreenSelectionChanged(int screenId)
		{
			LoadScreen(MatrixDataCache.GetScreen(screenId));
		}
	}
}
