/*
 * Code-behind for the license manager window: after loading its XAML it creates a
 * LicenseMangerViewModel and makes it the DataContext that the window's bindings read from.
 */
using System.Windows;
using Prism.Commands;

namespace Matrix.LicenseManager
{
    /// <summary>
    /// Interaction logic for LicenseMangerView.xaml
    /// </summary>
    public partial class LicenseMangerView : Window
    {
        private LicenseMangerViewModel LicenseMangerViewModel;

        public LicenseMangerView()
        {
            InitializeComponent();
            this.LicenseMangerViewModel = LicenseMangerViewModel ?? new LicenseMangerViewModel();
            this.DataContext = LicenseMangerViewModel;
        }

    }
}
