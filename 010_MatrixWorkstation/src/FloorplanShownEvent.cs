/*
 * Message with no data, signalling that a floorplan has been shown.
 */
namespace Matrix.Workstation
{
	#region Non-Shared Members

	internal sealed class FloorplanShownEvent
	{
		public FloorplanShownEvent()
		{
		}
	}

	#endregion
}
