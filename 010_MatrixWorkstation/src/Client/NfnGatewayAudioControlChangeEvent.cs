namespace Matrix.Workstation.Client
{
	/// <summary>
	/// Raised each time the gateway reports the audio control state, even if it has not changed.
	/// </summary>
	internal sealed class NfnGatewayAudioControlChangeEvent
	{
		public NfnGatewayAudioControlChangeEvent(bool hasMassNotificationAudioControl)
		{
			HasMassNotificationAudioControl = hasMassNotificationAudioControl;
		}

		/// <summary>
		/// Gets a value indicating if audio control is enabled
		/// </summary>
		public bool HasMassNotificationAudioControl { get; }
	}
}
