using System;

namespace Matrix.Common.Data.Initialization
{
    /// <summary>
    /// Makes a new system in the configured folder: its file folders, an empty Matrix database
    /// and its data file.
    /// </summary>
    public sealed class Creator : IProcedure
    {
        public Creator(Configuration configuration)
        {
            Configuration = configuration;
        }

        private Configuration Configuration { get; }

        public bool Execute()
        {
            var system = Configuration.SystemDirectory;
            System.IO.Directory.CreateDirectory(system.Directory);
            system.CreateSubDirectories();

            MatrixDb.Create(system.MatrixDbFile);

            var dataFile = new MatrixDataFile(system.MatrixDataFile);
            var data = dataFile.Read();
            if (Configuration.IsRandomSystemDescription)
                data.SystemDescription = $"System {Guid.NewGuid().ToString("N").Substring(0, 8)}";
            dataFile.Write(data);

            // The database is new and holds no administrator yet, so no password prompt is due.
            return true;
        }
    }
}
