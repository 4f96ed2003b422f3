using System.Threading;

namespace Matrix.Common
{
    /// <summary>
    /// A lock that the programs of this PC share by name. The thread that takes it releases it. A
    /// lock left by a program that ended counts as taken by the next one.
    /// </summary>
    public abstract class MatrixMutex
    {
        private readonly Mutex mutex;

        protected MatrixMutex(string name)
        {
            mutex = new Mutex(false, name);
        }

        public void Wait()
        {
            try
            {
                mutex.WaitOne();
            }
            catch (AbandonedMutexException)
            {
            }
        }

        /// <summary>
        /// Takes the lock when it is free; false at once when another holds it.
        /// </summary>
        public bool Try() => Try(0);

        /// <summary>
        /// Takes the lock, waiting for it up to the timeout in milliseconds; false when another
        /// still holds it then.
        /// </summary>
        public bool Try(int timeout)
        {
            try
            {
                return mutex.WaitOne(timeout);
            }
            catch (AbandonedMutexException)
            {
                return true;
            }
        }

        public void Release()
        {
            mutex.ReleaseMutex();
        }
    }

    /// <summary>
    /// Guards the live system while its files are written or copied.
    /// </summary>
    public sealed class MatrixSystemMutex : MatrixMutex
    {
        public MatrixSystemMutex()
            : base(@"Global\Matrix.System")
        {
        }
    }

    /// <summary>
    /// Guards the configuration system: one import into it at a time, and none while the
    /// workstation imports from it.
    /// </summary>
    public sealed class MatrixConfigurationSystemMutex : MatrixMutex
    {
        public MatrixConfigurationSystemMutex()
            : base(@"Global\Matrix.ConfigurationSystem")
        {
        }
    }
}
