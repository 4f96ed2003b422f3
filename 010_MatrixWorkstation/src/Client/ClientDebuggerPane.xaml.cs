using System.Windows.Markup;
using Infragistics.Windows.DockManager;

namespace Matrix.Workstation.Client
{
    /// <summary>
    /// A content pane containing a UI for debugging gateway connections, transactions, and point events.
    /// </summary>
    public sealed partial class ClientDebuggerPane : ContentPane, IComponentConnector
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ClientDebuggerPane"/> class.
        /// </summary>
        /// <param name="viewModel">The client debugger view model.</param>
        internal ClientDebuggerPane(ClientDebuggerPaneViewModel viewModel)
        {
            // DataContext is set before InitializeComponent so bindings resolve against the view
            // model as soon as they are created.
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
