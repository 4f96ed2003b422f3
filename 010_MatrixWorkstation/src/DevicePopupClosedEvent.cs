/*
 * Message with no data, signalling that a device popup closed.
 */
namespace Matrix.Workstation
{
	#region Non-Shared Members

	internal sealed class DevicePopupClosedEvent
	{
		public DevicePopupClosedEvent()
		{
		}
	}

	#endregion
}
