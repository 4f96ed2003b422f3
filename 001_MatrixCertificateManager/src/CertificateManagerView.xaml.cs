/*
 * Hosts the certificate manager window, whose bindings all go to one view model set as its
 * DataContext once the XAML components are loaded.
 */
using System.Windows;

namespace Matrix.CertificateManager
{
    /// <summary>
    /// Interaction logic for CertificateManagerView.xaml
    /// </summary>
    public partial class CertificateManagerView : Window
    {      
        private CertificateManagerViewModel CertificateManagerViewModel;


        public CertificateManagerView()
        {
            InitializeComponent();
            // The field is still null here, so a new view model is always created.
            this.CertificateManagerViewModel = this.CertificateManagerViewModel ?? new CertificateManagerViewModel();
            this.DataContext = this.CertificateManagerViewModel;
        }

   }
}
