/*
 * Starts an application suite and reports whether it is running.
 */
namespace Matrix.Workstation.PCMonitor
{
    internal interface IApplicationSuite
    {
        bool IsRunning { get; }

        void Start();
    }
}
