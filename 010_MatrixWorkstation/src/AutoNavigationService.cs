/*
 * Moves the display toward the device of the highest-priority event whenever that event is
 * updated. It acts only on unacknowledged, undeleted, off-normal events in the main list, and only
 * when auto-navigation is enabled. The device's `AutoNavigation` value picks one of these: publish
 * a device-focus event, open the first screen of the device's first icon, do nothing, or select
 * that value as a screen id. Every navigation goes through a shared throttle and runs on the UI
 * thread when it is idle.
 */
using Matrix.Common;
using Matrix.Workstation.ViewModels;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;

namespace Matrix.Workstation
{
	#region Non-Shared Members

	internal sealed class AutoNavigationService
	{
		public AutoNavigationService(
			IEventAggregator eventAggregator,
			WorkstationData workstationData,
			ScreenTreeViewModel screenTreeViewModel)
		{
			WorkstationData = workstationData;

			ScreenTreeViewModel = screenTreeViewModel;

			EventAggregator = eventAggregator;
			EventAggregator.GetEvent<HighestPriorityEventUpdateEvent>()
				.Subscribe(OnHighestPriorityUnackedEventUpdate);
		}

		#region Non-Public Members

		private IEventAggregator EventAggregator { get; }

		private WorkstationData WorkstationData { get; }

		private ScreenTreeViewModel ScreenTreeViewModel { get; }

		private void OnHighestPriorityUnackedEventUpdate(
			HighestPriorityEventUpdateEvent e)
		{
			// Any one failing condition drops the update, so acknowledged or returned-to-normal
			// events never move the view.
			if (e.Event is null ||
				e.Event.IsClientAcknowledged ||
				!WorkstationData.AutoNavigate ||
				!e.Event.IsInMainEventList ||
				e.Event.IsDeleted ||
				!e.Event.IsOffnormal)
			{
				return;
			}

			var autoNavigate = e.Event.Device.AutoNavigation;
			switch (autoNavigate)
			{
				// Show the device on the current active screen
				case -2:
					var firstIcon = e.Event.Device.Icons.FirstOrDefault();
					var firstScreen = firstIcon?.Screens.FirstOrDefault();
					if (firstScreen is null)
					{
						break;
					}

					Navigate(
						() => EventAggregator.Publish(
							new DeviceFocusChangedEvent(e.Event.Device)));
					break;

				// Selects the screen that holds the device's first icon; a device with no icons or
				// screens is left alone.
				case -3:
					var icon = e.Event.Device.Icons.FirstOrDefault();
					var screen = icon?.Screens.FirstOrDefault();
					if (screen is null)
					{
						break;
					}

					Navigate(
						() => ScreenTreeViewModel.SelectScreenCommand.Execute(
							screen.Screen.Id));
					break;

				case -1:
					break;

				// A valid screen id, navigate to it
				default:
					// Every value other than -1, -2 and -3 is passed to the command as a screen
					// id.
					Navigate(
						() => ScreenTreeViewModel.SelectScreenCommand.Execute(
							e.Event.Device.AutoNavigation));
					break;
			}
		}

		#endregion

		private ActionThrottle Throttle { get; } = new ActionThrottle(300);

		/// <summary>
		/// Later calls replace pending ones in the throttle, and the token check skips an action
		/// cancelled before the UI got to it.
		/// </summary>
		private void Navigate(Action navigateAction)
		{
			Throttle.AddAction(
				token =>
			{
				Application.Current.InvokeUiIdle(
					() =>
				{
					if (!token.IsCancellationRequested)
					{
						navigateAction();
					}
				});
			});
		}
	}

	#endregion
}
