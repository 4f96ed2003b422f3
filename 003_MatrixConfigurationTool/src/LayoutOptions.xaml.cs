/*
 * Sets the layout options view model as data context before InitializeComponent loads the markup.
 */
using Matrix.ConfigurationTool.ViewModels;

namespace Matrix.ConfigurationTool {
    public partial class LayoutOptions {
        internal LayoutOptions( LayoutOptionsViewModel viewModel ) {
            DataContext = viewModel;

            InitializeComponent();
        }
    }
}
