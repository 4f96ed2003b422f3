/*
 * Opens a login dialog that is told whether logging out is allowed, and returns a nullable int.
 */
using System.Windows;
using Matrix.Common;
using Matrix.Common.Ui.Views;
using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation
{
    internal interface ILoginDialog
    {
        int? Open(bool canLogOut, IMatrixDataCache matrixDataCache);
    }
}
