/*
 * Opens the configuration tool for one application type against a device address, and silently
 * does nothing when the address is not a valid IP address. For the gateway tool it opens a web
 * address instead of running a program. For every other type it runs the tool's executable from
 * that application's install folder, passing the address as the only argument. Failures to start
 * either one are logged and not rethrown.
 */
using System;
using System.Diagnostics;
using Matrix.Common;
using Matrix.Common.Db;
using LdcAppType = Matrix.Common.Interop.LdcSharedKernel.AppType;

namespace Matrix.ConfigurationTool
{
    internal sealed class ApplicationConfigurationTool
    {
        public ApplicationConfigurationTool(AppType appType)
        {
            AppType = appType;
        }

        private AppType AppType { get; }

        public void Open(string ipAddress)
        {
            if (!ipAddress.IsValidIPAddress())
            {
                return;
            }

            if (AppType.ConfigToolExeName.Equals("gatewayconfigtool.exe", StringComparison.OrdinalIgnoreCase))
            {
                bool isLocal = IPHelper.IsIPLocal(ipAddress.ToIPAddress());
                string scheme = isLocal ? "http" : "https";
                string port = isLocal ? $":{8000 + AppType.Id}" : string.Empty;

                try
                {
                    Process.Start($"{scheme}://{ipAddress}{port}");
                }
                catch (Exception ex)
                {
                    LoggerProvider.Current.Log(ex);
                }

                return;
            }

            // The numeric AppType.Id is reused as the LdcAppType value, so the shared-kernel paths
            // are looked up by the same number.
            string executable = GetExecutable((LdcAppType)AppType.Id);

            // When the tool is not installed, nothing is started and nothing is logged.
            if (!string.IsNullOrEmpty(executable) && System.IO.File.Exists(executable))
            {
                ProcessStartInfo info = new ProcessStartInfo(executable)
                {
                    Arguments = ipAddress ?? string.Empty,
                    WindowStyle = ProcessWindowStyle.Normal
                };

                try
                {
                    Process.Start(info);
                }
                catch (Exception ex)
                {
                    LoggerProvider.Current.Log(ex);
                }
            }
        }

        private static string GetExecutable(LdcAppType appType)
        {
            return FileSystem.CombinePaths(MatrixApplication.GetApplicationPath(appType), MatrixApplication.GetConfigurationToolExeName(appType));
        }
    }
}
