/*
 * Export window for background devices that binds the given view model as DataContext and is owned
 * by the application's main window.
 */
using Matrix.ConfigurationTool.ViewModels;
using Matrix.Common;
using Matrix.Common.Ui.Views;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Matrix.ConfigurationTool.Views
{
    /// <summary>
    ///     Interaction logic for BackgroundDeviceExportWindow.xaml
    /// </summary>
    public sealed partial class BackgroundDeviceExportWindow : Window
    {
        #region Constructor

        /// <summary>
        ///     Window Constructor
        /// </summary>
        /// <param name="viewModel">ViewModel</param>
        internal BackgroundDeviceExportWindow(BackgroundDevicesExportViewModel viewModel)
        {
            // Owned by the main window, so WPF keeps this window above it and minimizes it with
            // it; MainWindow must exist before construction.
            Owner = Application.Current.MainWindow;
            DataContext = viewModel;
            InitializeComponent();
        }

        #endregion
    }
}
