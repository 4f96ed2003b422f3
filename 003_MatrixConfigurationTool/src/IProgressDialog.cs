namespace Matrix.ConfigurationTool
{
    using System;

    using Matrix.Common;

    /// <summary>
    /// A service which shows a progress dialog and performs a background operation while it is visible.
    /// </summary>
    internal interface IProgressDialog
    {
        /// <summary>
        /// Show a background operation with progress, whilst defending against additional user input.
        /// </summary>
        /// <param name="progress">Task operation which also reports progress.</param>
        /// <param name="title">Header to show on the progress window.</param>
        /// <param name="sta">Whether <paramref name="progress"/> should be executed in an STA thread.</param>
        void ShowProgress(Action<IProgressReporter> progress, string title, bool sta = false);
    }
}
