/*
 * Message naming the device that should take focus.
 */
namespace Matrix.Workstation
{
	#region Non-Shared Members

	internal sealed class DeviceFocusChangedEvent
	{
		public DeviceFocusChangedEvent(
			IDevice device)
		{
			Device = device;
		}

		public IDevice Device { get; }
	}

	#endregion
}
