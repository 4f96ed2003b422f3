/*
 * Prints a floorplan. It looks up the screen by id to get its path, builds a print document with
 * the workstation's toner-saving flag, and shows the standard print dialog.
 */
using System.Windows.Forms;
using Matrix.Common;
using Matrix.Workstation;
using Matrix.Workstation.Views;

namespace Matrix.Workstation
{
    #region Non-Shared Members

    internal sealed class FloorplanPrinter : 
        PrinterBase
    {
        public FloorplanPrinter(IMatrixDataCache matrixDataCache, WorkstationData workstationData)
        {
            MatrixDataCache = matrixDataCache;
            WorkstationData = workstationData;
        }

        public void PrintFloorplan(FloorplanControl floorplanControl, int screenId)
        {
            var floorplanScreen = MatrixDataCache.GetScreen(screenId);

            // An unknown screen id gives an empty path rather than failing. Both the document and
            // the dialog are disposed when printing ends.
            using (var printDoc = new FloorplanPrintDocument(floorplanControl, floorplanScreen?.GetScreenPath() ?? string.Empty, WorkstationData.CanSavePrinterToner))
            using (var printDialog = new PrintDialog())
            {
                printDialog.Document = printDoc;
                // Printing happens only if the user confirms the dialog; cancelling prints
                // nothing.
                if(printDialog.ShowDialog() == DialogResult.OK)
                {
                    printDoc.Print();
                }
            }
        }

        #region Non-Public Members

        private IMatrixDataCache MatrixDataCache
        {
            get;
        }

        private WorkstationData WorkstationData
        {
            get;
        }

        #endregion
    }

    #endregion
}
