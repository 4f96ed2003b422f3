/*
 * Window that takes the paginated document to preview as its DataContext, set before
 * InitializeComponent loads the XAML.
 */
using System.Windows;
using System.Windows.Documents;

namespace Matrix.Workstation.History.Views
{
    /// <summary>
    /// Interaction logic for PrintPreviewWindow.xaml
    /// </summary>
    public sealed partial class PrintPreviewWindow : Window
    {
        public PrintPreviewWindow(IDocumentPaginatorSource document)
        {
            this.DataContext = document;
            this.InitializeComponent();
        }
    }
}
