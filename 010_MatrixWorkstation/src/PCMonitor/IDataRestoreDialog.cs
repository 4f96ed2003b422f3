/*
 * Asks for the directory to restore data from and returns it.
 */
using Matrix.Common;

namespace Matrix.Workstation.PCMonitor
{
    internal interface IDataRestoreDialog
    {
        IDataDirectory GetDirectory();
    }
}
