using System.Threading;

namespace Matrix.Common.Ui
{
    /// <summary>
    /// Keeps a program to one running copy per user session, through a named mutex.
    /// </summary>
    public static class SingleInstance
    {
        private static Mutex mutex;

        /// <summary>
        /// False when another copy of the program already runs; that copy keeps the mutex.
        /// </summary>
        public static bool Initialize(string name)
        {
            var instance = new Mutex(true, @"Local\" + name, out var createdNew);
            if (!createdNew)
            {
                instance.Dispose();
                return false;
            }

            mutex = instance;
            return true;
        }

        public static void CleanUp()
        {
            if (mutex == null)
                return;

            mutex.ReleaseMutex();
            mutex.Dispose();
            mutex = null;
        }
    }
}
