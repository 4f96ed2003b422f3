/*
 * Copies a folder through XCopy, either silently when no WPF application exists or inside a modal
 * progress window whose reporter gets each file's source, destination and percent. ShowDialog
 * picks the path; both paths end in Copy.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using Matrix.Common.Ui.Views;

namespace Matrix.Common.Data.Initialization
{
    /// <summary>
    /// Copies a folder with all it holds, showing each file in a progress window; with no application
    /// running there is no window.
    /// </summary>
    public static class FileCopyWindow
    {
        public static void ShowDialog(string source, string destination)
        {
            if (Application.Current == null)
                Copy(source, destination, null);
            else
                ShowWindow(source, destination);
        }

        /// <summary>
        /// Kept out of line, so ProgressWindow is loaded only when an application runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ShowWindow(string source, string destination)
        {
            ProgressWindow.ShowDialog(TranslatorExtensions.Translate("Copying %1 to %2", 5908, source, destination), progressReporter => Copy(source, destination, progressReporter), false);
        }

        private static void Copy(string source, string destination, IProgressReporter progressReporter)
        {
            using (var xCopy = new XCopy())
            {
                // With no reporter (no application), the copy runs without progress.
                if (progressReporter != null)
                {
                    xCopy.ProgressChanged += (sender, e) =>
                    {
                        progressReporter.SetStatus(TranslatorExtensions.Translate("Copying %1 to %2", 5908, e.From, e.To));
                        progressReporter.SetProgress(e.Percent);
                    };
                }

                // Runs inside the using, so XCopy is disposed even when Execute throws.
                xCopy.Execute(source, destination);
            }
        }
    }
}
