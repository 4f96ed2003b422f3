/*
 * Treats the configuration mutex and the system mutex as one lock. Try takes the configuration
 * mutex first and the system mutex second, waiting up to 3000 ms for each. Release frees them in
 * the reverse order.
 */
namespace Matrix.Workstation.PCMonitor
{
    public sealed class DataLock : IDataLock
    {
        public DataLock(MatrixSystemMutex matrixSystemMutex, MatrixConfigurationSystemMutex configurationMutex)
            => (this.MatrixSystemMutex, this.ConfigurationMutex) = (matrixSystemMutex, configurationMutex);

        private MatrixConfigurationSystemMutex ConfigurationMutex { get; }

        private MatrixSystemMutex MatrixSystemMutex { get; }

        public bool Try()
        {
            if (this.ConfigurationMutex.Try(3000))
            {
                if (this.MatrixSystemMutex.Try(3000))
                {
                    return true;
                }

                // If the second mutex times out, the first is released, so a failed Try holds
                // neither mutex.
                this.ConfigurationMutex.Release();
            }

            return false;
        }

        public void Release()
        {
            try
            {
                // The finally block frees the configuration mutex even if releasing the system
                // mutex throws.
                this.MatrixSystemMutex.Release();
            }
            finally
            {
                this.ConfigurationMutex.Release();
            }
        }
    }
}
