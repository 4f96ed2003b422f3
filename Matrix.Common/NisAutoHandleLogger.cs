using System;
using System.Globalization;
using System.IO;

namespace Matrix.Common
{
    /// <summary>
    /// Writes a program's messages, and every exception that nothing else handled, to its own log
    /// file in the user's local application data, and to the trace listeners.
    /// </summary>
    public sealed class NisAutoHandleLogger : ILogger
    {
        private readonly object sync = new object();
        private readonly TraceLogger trace = new TraceLogger();

        public NisAutoHandleLogger(string applicationName)
        {
            FileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Honeywell", "Matrix", "Logs", applicationName + ".log");
            AppDomain.CurrentDomain.UnhandledException += (sender, e) => Log(e.ExceptionObject.ToString(), true);
        }

        public string FileName { get; }

        public void Log(Exception exception)
        {
            Log(exception.ToString(), true);
        }

        public void Log(string message, bool isError)
        {
            trace.Log(message, isError);

            // A log that can't be written must not stop the program.
            try
            {
                lock (sync)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(FileName));
                    File.AppendAllText(FileName, string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss} {1} {2}{3}", DateTime.Now, isError ? "ERROR" : "INFO", message, Environment.NewLine));
                }
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
