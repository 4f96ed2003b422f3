using System;
using System.Runtime.InteropServices;

using Matrix.Common;
using Matrix.Common.Interop.User32;

namespace Matrix.Workstation.Ulc
{
	/// <summary>
	/// Activity monitor to detect signs of user activity at the workstation. Activity is detected using the windows API GetLastInputInfo, and is repeated at the desired frequency.
	/// </summary>
	internal sealed class ActivityMonitor : IDisposable
	{
		#region Constructors

		public ActivityMonitor(int activityFrequency)
		{
			this.ActivityFrequency = activityFrequency;
			this.PollingTask = TaskHelpers.Poll(this.CheckActivity, activityFrequency);
		}

		#endregion

		#region Public Events

		public event EventHandler<bool> Activity;

		#endregion

		#region Properties

		private IDisposable PollingTask { get; }

		private int ActivityFrequency { get; }

		#endregion

		#region Methods

		private void CheckActivity()
		{
			// cbSize has to be set to the structure size before GetLastInputInfo is called.
			var lastInputInfo = new LastInputInfo { cbSize = (uint)Marshal.SizeOf(typeof(LastInputInfo)) };
			NativeMethods.GetLastInputInfo(ref lastInputInfo);
			// The result is the milliseconds since the last input. For example, 10000 - 9200 =
			// 800, which is less than a frequency of 1000, so the user counts as active.
			long diff = unchecked((uint)Environment.TickCount - lastInputInfo.dwTime);
			// The event is raised only when activity falls within the last interval, so it always
			// carries true.
			if (diff < this.ActivityFrequency) this.Activity?.Invoke(this, diff < this.ActivityFrequency);
		}

		public void Dispose()
		{
			// Handlers are cleared before polling stops.
			this.Activity = null;
			this.PollingTask.Dispose();
		}

		#endregion
	}
}
