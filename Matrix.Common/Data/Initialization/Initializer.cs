using System.IO;

namespace Matrix.Common.Data.Initialization
{
    /// <summary>
    /// A step that prepares a system folder; Execute tells whether it changed the system.
    /// </summary>
    public interface IProcedure
    {
        bool Execute();
    }

    public static class Initializer
    {
        /// <summary>
        /// The procedure for the configured system: an Upgrader when it has a database, otherwise a
        /// Creator that makes a new system.
        /// </summary>
        public static IProcedure GetProcedure(Configuration configuration)
        {
            return File.Exists(configuration.SystemDirectory.MatrixDbFile) ? new Upgrader(configuration) : (IProcedure)new Creator(configuration);
        }
    }
}
