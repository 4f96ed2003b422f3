using System;
using System.Diagnostics;

namespace Matrix.Common
{
    public interface ILogger
    {
        void Log(Exception exception);

        void Log(string message, bool isError);
    }

    /// <summary>
    /// The logger that the suite writes to. A program may set its own at start; until then the
    /// messages go to the trace listeners.
    /// </summary>
    public static class LoggerProvider
    {
        public static ILogger Current { get; set; } = new TraceLogger();
    }

    /// <summary>
    /// Writes the messages to the trace listeners.
    /// </summary>
    internal sealed class TraceLogger : ILogger
    {
        public void Log(Exception exception)
        {
            Log(exception.ToString(), true);
        }

        public void Log(string message, bool isError)
        {
            if (isError)
                Trace.TraceError(message);
            else
                Trace.TraceInformation(message);
        }
    }
}
