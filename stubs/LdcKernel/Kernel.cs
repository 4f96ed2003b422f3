// Stand-in: the kernel's system information (LdcSharedKernel.Kernel.SystemInfo), with the member the
// suite names. The name of the processor is read from what the OS tells: PROCESSOR_IDENTIFIER on
// Windows, /proc/cpuinfo on Linux; empty when neither tells it.
using System;
using System.IO;
using System.Linq;

namespace Matrix.Common.Interop.LdcSharedKernel
{
    public static class Kernel
    {
        public static class SystemInfo
        {
            public static string GetProcessorName()
            {
                var name = Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER");
                if (string.IsNullOrEmpty(name) && File.Exists("/proc/cpuinfo"))
                    name = File.ReadLines("/proc/cpuinfo").Where(line => line.StartsWith("model name")).Select(line => line.Substring(line.IndexOf(':') + 1).Trim()).FirstOrDefault();
                return name ?? string.Empty;
            }
        }
    }
}
