/*
 * Adapts ILogger to the advise-event reporter. Each logged message becomes an advise event paired
 * with the translated "Email" text.
 */
using System;
using Matrix.Common;

namespace Matrix.Workstation.Email
{
	internal sealed class Logger : ILogger
	{
		public Logger(Matrix.Workstation.AdviseEvents.IAdviseEventReporter adviseEventReporter)
		{
			AdviseEventReporter = adviseEventReporter;
		}

		private Matrix.Workstation.AdviseEvents.IAdviseEventReporter AdviseEventReporter { get; }

		public void Log(String message)
		{
			AdviseEventReporter.Add(new Matrix.Workstation.AdviseEvents.AdviseEvent(message, "Email".Translate(6009)));
		}
	}
}
