/*
 * Raises a local Trouble event for the workstation when the OS major version isn't 10, once right
 * away and then through a repeating poll. The returned handle stops that poll, and a no-op handle
 * is returned when the version check passes.
 */
using System;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Common.Interop.LdcSharedKernel;
using Matrix.Workstation.Client;

namespace Matrix.Workstation
{
    internal static class OperatingSystemMonitor
    {
        public static IDisposable Run(ClientLocalEventCache clientLocalEventCache)
        {
            if (!IsValidOperatingSystem)
            {
                AddOperatingSystemTrouble(clientLocalEventCache);
                // 1000*60*60*24 = 86,400,000, which is one day counted in milliseconds.
                return TaskHelpers.Poll(clientLocalEventCache.AddOperatingSystemTrouble, 1000 * 60 * 60 * 24);
            }
            return Disposable.Empty;
        }

        private static bool IsValidOperatingSystem => Environment.OSVersion.Version.Major == 10;

        private static void AddOperatingSystemTrouble(this ClientLocalEventCache source)
        {
            source.Add(new ClientLocalEvent("OS", DeviceType.Workstation, Status.Trouble, EvntPlEnumState.kNA, "Operating System".Translate(10869), "Unsupported operating system".Translate(10870), ""));
        }
    }
}
