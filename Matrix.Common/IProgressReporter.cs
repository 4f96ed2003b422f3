namespace Matrix.Common
{
    /// <summary>
    /// Shows how far a long task has come.
    /// </summary>
    public interface IProgressReporter
    {
        /// <summary>
        /// The part done, in percent (0 to 100).
        /// </summary>
        void SetProgress(int percent);

        /// <summary>
        /// The step the task is at.
        /// </summary>
        void SetStatus(string status);
    }
}
