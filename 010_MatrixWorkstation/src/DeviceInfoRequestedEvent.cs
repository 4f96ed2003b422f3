/*
 * Message asking for device information. It carries an optional view rectangle, whether the
 * request came from an icon, and an optional device and event.
 */
using System.Windows;

namespace Matrix.Workstation
{
	#region Non-Shared Members

	internal sealed class DeviceInfoRequestedEvent
	{
		public DeviceInfoRequestedEvent(
			Rect? viewRectangle,
			bool isIcon,
			IDevice device = null,
			IEvent @event = null)
		{
			Device = device;
			Event = @event;
			ViewRectangle = viewRectangle;
			IsIcon = isIcon;
		}

		public IDevice Device { get; }

		public IEvent Event { get; }

		public Rect? ViewRectangle { get; }

		public bool IsIcon { get; }
	}

	#endregion
}
