/*
 * Code-behind for the status classes window. It sets the view model as DataContext and closes the
 * window whenever that view model raises Exit.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Matrix.Workstation.History.ViewModels;

namespace Matrix.Workstation.History.Views
{
    public sealed partial class HistoryStatusClassesWindow
    {
        internal HistoryStatusClassesWindow(HistoryStatusClassesWindowViewModel windowViewModel)
        {
            DataContext = windowViewModel;
            windowViewModel.Exit += (sender, e) => Close();
            InitializeComponent();
        }
    }
}
