/*
 * Runs actions after a fixed delay through the `Delay` extension. Each new action first disposes
 * the handle of the previously scheduled one, and only the newest handle is kept. The
 * parameterless overload wraps its action and ignores the token.
 */
using Matrix.Common;
using System;
using System.Threading;

namespace Matrix.Workstation
{
	#region Non-Shared Members

	internal sealed class ActionThrottle
	{
		public ActionThrottle(
			int delay)
		{
			Delay = delay;
		}

		#region Non-Public Members

		private IDisposable DelayedAction { get; set; }
		private int Delay { get; }

		public void AddAction(
			Action<CancellationToken> action)
		{
			DelayedAction?.Dispose();
			DelayedAction = action.Delay(Delay);
		}

		public void AddAction(
			Action action)
		{
			AddAction(
				token =>
			{
				action();
			});
		}

		#endregion
	}

	#endregion
}
