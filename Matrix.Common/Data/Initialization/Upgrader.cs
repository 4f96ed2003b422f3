namespace Matrix.Common.Data.Initialization
{
    /// <summary>
    /// Brings the database of the configured system up to the current version.
    /// </summary>
    public sealed class Upgrader : IProcedure
    {
        public Upgrader(Configuration configuration)
        {
            Configuration = configuration;
        }

        private Configuration Configuration { get; }

        /// <summary>
        /// True when the database was of an older version and is current now; false when it was
        /// current already or is no system database that can be upgraded.
        /// </summary>
        public bool Execute()
        {
            var file = Configuration.SystemDirectory.MatrixDbFile;
            if (MatrixDBVersion.Verify(file) || !MatrixDBVersion.Verify(file, true))
                return false;

            MatrixDb.Create(file);
            return true;
        }
    }
}
