/*
 * Import dialog bound to its view model; when the view model raises Close, the window closes
 * itself.
 */
using Matrix.ConfigurationTool.ViewModels;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Markup;

namespace Matrix.ConfigurationTool
{
    /// <summary>
    ///     Interaction logic for DataImportWindow.xaml
    /// </summary>
    public sealed partial class DataImportWindow : Window
    {
        #region Constructor

        /// <summary>
        ///     Window Constructor
        /// </summary>
        /// <param name="viewModel">ViewModel</param>
        internal DataImportWindow(DataImportWindowViewModel viewModel)
        {
            // Owned by the main window, so WPF keeps this dialog above it and minimizes it with
            // it.
            Owner = Application.Current.MainWindow;
            DataContext = viewModel;

            viewModel.Close += (sender, e) => Close();
            InitializeComponent();
        }

        #endregion
    }
}
