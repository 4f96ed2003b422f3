// Stand-in for UpdateFilePermission.exe, the installer's tool that sets the access rules of the
// security log files (operation 1) and of the other data files (operation 2). It is not part of
// the source; this stand-in sets no rules and records each operation asked for in
// UpdateFilePermission.log in its base folder.
using System;
using System.IO;

namespace UpdateFilePermission
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            var operation = args.Length > 0 ? args[0] : string.Empty;
            var log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateFilePermission.log");
            File.AppendAllText(log, "operation " + operation + Environment.NewLine);
            Console.WriteLine("UpdateFilePermission: operation " + operation);
            return operation == "1" || operation == "2" ? 0 : 1;
        }
    }
}
