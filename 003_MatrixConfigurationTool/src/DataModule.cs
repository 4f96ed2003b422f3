/*
 * Creates the hardware key, file system, file locator and data store that the other modules read.
 * All four stay null until Initialize runs.
 */
using Matrix.Common;

namespace Matrix.ConfigurationTool
{
    internal sealed class DataModule : IModule
    {
        public IHardwareKey HardwareKey { get; private set; }

        public IMatrixFileSystem MatrixFileSystem { get; private set; }

        public SystemFileLocator SystemFileLocator { get; private set; }

        public IDataStore DataStore { get; private set; }

        public void Dispose()
        {
            // The null check keeps Dispose harmless if Initialize never ran.
            DataStore?.Dispose();
        }

        public void Initialize()
        {
            HardwareKey = new HardwareKey();
            MatrixFileSystem = new MatrixFileSystem();
            SystemFileLocator = new SystemFileLocator(MatrixFileSystem);
            DataStore = new DataStore(MatrixFileSystem);
            // Creates the live data folder once the services that use it exist.
            MatrixFileSystem.LiveData.Create();
        }
    }
}
