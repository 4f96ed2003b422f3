/*
 * Dialog window whose view model's Exit event closes it through InvokeUiIdle.
 */
using System.Windows;
using Matrix.Common;

namespace Matrix.Workstation.Ulc
{
    public sealed partial class DccWindow
    {
        internal DccWindow( DccWindowViewModel viewModel )
        {
            DataContext = viewModel;
            viewModel.Exit += ( sender, e ) => Application.Current.InvokeUiIdle( Close );

            InitializeComponent();
        }
    }
}
