/*
 * A lock that is taken with Try, which returns a bool, and freed with Release.
 */
namespace Matrix.Workstation.PCMonitor
{
    public interface IDataLock
    {
        bool Try();
        void Release();
    }
}
