using System.IO;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Workstation;

namespace Matrix.Tests.Workstation
{
    // A workstation installation under a test's own root, as the tests set it up: the application databases (MstStat, the
    // Workstation.mdb template) and the live data that WorkstationDataInitializer makes from them.
    internal static class Installation
    {
        public static MatrixFileSystem Create(string root)
        {
            MatrixApplication.RootPath = root;
            var fs = new MatrixFileSystem();
            Directory.CreateDirectory(fs.Applications.Directory);
            MstStatDB.Create(fs.Applications.MstStatDbFile);
            WorkstationDB.Create(fs.Applications.WorkstationDbTemplateFile);
            WorkstationDataInitializer.Run(fs);
            return fs;
        }
    }
}
