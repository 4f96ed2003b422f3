/*
 * Icon resize window tied to its view model in both directions: when the window loses activation
 * it clears the model's IsVisible flag, and when the model raises Exit the window closes.
 */
using Matrix.ConfigurationTool.ViewModels;
using System.Windows;

namespace Matrix.ConfigurationTool.Views
{
    public sealed partial class IconResizeWindow
    {
        internal IconResizeWindow(IconResizeWindowViewModel viewModel)
        {
            DataContext = viewModel;

            Deactivated += (sender, e) => viewModel.IsVisible = false;
            viewModel.Exit += (sender, e) => Close();

            InitializeComponent();
        }
    }
}
