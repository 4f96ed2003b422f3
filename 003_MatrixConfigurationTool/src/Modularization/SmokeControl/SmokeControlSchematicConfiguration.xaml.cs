using Matrix.ConfigurationTool.ViewModels;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Markup;

namespace Matrix.ConfigurationTool.Modularization.SmokeControl
{
    /// <summary>
    ///     Interaction logic for SmokeControlSchematicConfiguration.xaml
    /// </summary>
    public sealed partial class SmokeControlSchematicConfiguration : Window
    {
        #region Constructor

        /// <summary>
        ///     Window Constructor
        /// </summary>
        /// <param name="viewModel">ViewModel</param>
        internal SmokeControlSchematicConfiguration(SmokeControlSchematicsControlViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
        #endregion
        

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Takes the window's position, already in screen coordinates, to find how far down it opens.
            var pnt = new Point(this.Left, Top);
            // Caps the window at 90% of the main window height minus its screen top; for example,
            // a 1000 high main window with a top at 100 gives 800.
            this.MaxHeight = (System.Windows.Application.Current.MainWindow.Height *.9) - pnt.Y;
            // The floors grid gets whatever height the outer container leaves free.
            dgFloors.MaxHeight = this.MaxHeight - dpOuterContainer.ActualHeight;
        }
    }
}
