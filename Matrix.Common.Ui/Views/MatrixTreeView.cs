using System.Windows.Controls;

namespace Matrix.Common.Ui.Views
{
    /// <summary>The tree view the workstation's explorer panes show their items in.</summary>
    public class MatrixTreeView : TreeView
    {
    }
}
