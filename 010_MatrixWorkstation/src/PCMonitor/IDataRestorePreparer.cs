namespace Matrix.Workstation.PCMonitor
{
    /// <summary>
    ///     Prepares the restore operation to be excuted by the data monitor.
    /// </summary>
    internal interface IDataRestorePreparer
    {
        bool Prepare();
    }
}
