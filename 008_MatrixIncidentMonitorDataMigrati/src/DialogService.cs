/*
 * Provides the two dialogs the migration window uses: a folder picker and a translated result
 * message box. The picker starts at the last folder chosen in this process. PreviousDirectory is
 * static, so all instances share it.
 */
using System.Windows.Forms;
using Matrix.Common;
using Matrix.Common.Ui.Views;
using MessageBox = Matrix.Common.Ui.Views.MessageBox;

namespace Matrix.IncidentMonitorDataMigration
{
    internal sealed class DialogService
    {
        private static string PreviousDirectory { get; set; }

        public string GetImportDirectory()
        {
            using (FolderBrowserDialog saveDialog = new FolderBrowserDialog
            {
                Description = "Select IncidentMonitor Campus Directory".Translate(10731)
            })
            {

                saveDialog.SelectedPath = PreviousDirectory;

                if (saveDialog.ShowDialog() == DialogResult.OK)
                {
                    PreviousDirectory = saveDialog.SelectedPath;
                    return PreviousDirectory;
                }

                // Cancel returns null and leaves PreviousDirectory unchanged; the view model then
                // keeps its current value.
                return null;
            }
        }

        public void ShowResult(string resultMessage)
        {
            MessageBox.Show(resultMessage, "IncidentMonitor 1.8-3.50 Data Migration".Translate(10735));
        }
    }
}
