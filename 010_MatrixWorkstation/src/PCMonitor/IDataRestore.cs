/*
 * Restores data from a directory while reporting progress. It also inherits the Prepare step.
 */
using Matrix.Common;

namespace Matrix.Workstation.PCMonitor
{
    internal interface IDataRestore : IDataRestorePreparer
    {
        void Restore(IDataDirectory dataDirectory, IProgressReporter progressReporter);
    }
}
