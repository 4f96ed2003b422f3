using System;
using System.Reactive.Linq;
using System.Windows;
using System.Threading.Tasks;
using System.Windows.Threading;
using Matrix.Common;

namespace Matrix.Workstation.DataImport
{
    /// <summary>
    /// Monitors configuration system file for import requests
    /// </summary>
    internal static class ConfigurationSystem
    {
        /// <summary>
        /// Starts an import when the configuration system was updated since the last import
        /// </summary>
        /// <param name="systemFile">Configuration system data file</param>
        /// <param name="pcMonitorDataFile">PC monitor data file</param>
        /// <param name="configurationSystemMutex">Mutex guarding the configuration system</param>
        /// <param name="import">Function to perform the import</param>
        /// <returns>Finalizer to be disposed on unload</returns>
        public static IDisposable MonitorChanges(
            Matrix.Common.ISystemDataFile systemFile,
            Matrix.Common.IPCMonitorDataFile pcMonitorDataFile,
            MatrixConfigurationSystemMutex configurationSystemMutex, 
            Action import)
        {
            var hasImported = false;

            // Polls every 5 seconds but fires at most once per monitor, because hasImported is
            // never reset.
            return Matrix.Common.TaskHelpers.Poll(() =>
            {
                // Skips this tick when the configuration system mutex is busy, instead of blocking
                // the poll thread.
                if (hasImported == false && configurationSystemMutex.Try())
                {
                    try
                    {
                        var systemTime = systemFile.Read().LastUpdate ?? DateTime.MinValue;
                        // No timestamp means there is no pending update.
                        if (systemTime != DateTime.MinValue)
                        {
                            // Differing timestamps, whether newer or older, trigger an import.
                            if ((pcMonitorDataFile.Read().LastUpdate ?? DateTime.MinValue) != systemTime)
                            {
                                hasImported = true;
                                // Clearing the timestamp before starting keeps the same update
                                // from being picked up again.
                                systemFile.WriteLastUpdate(null);
                                // The import runs off the poll thread, after the mutex is released
                                // on the way out.
                                Task.Run(import);
                            }
                        }
                    }
                    finally
                    {
                        configurationSystemMutex.Release();
                    }
                }
            }, (int)TimeSpan.FromSeconds(5).TotalMilliseconds);
        }
    }
}
