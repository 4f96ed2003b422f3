using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Markup;
using Matrix.ConfigurationTool.ViewModels;

namespace Matrix.ConfigurationTool.Views
{
    /// <summary>
    ///     Interaction logic for LayoutCustomization.xaml
    /// </summary>
    public partial class LayoutCustomization : Window
    {
        #region Constructors

        #region LayoutCustomization

        /// <summary>
        ///     LayoutCustomization
        /// </summary>
        /// <param name="viewModel"> the ViewModel Parameter</param>
        internal LayoutCustomization(LayoutCustomizationViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }

        #endregion

        #endregion
    }
}
