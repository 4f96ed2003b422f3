/*
 * Paging window owned by the main window. It closes itself when its view model raises Exit, with
 * the close deferred through InvokeUiIdle.
 */
using System.Windows;
using Matrix.Common;
using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation.Views
{
  public sealed partial class NfnAudioPagingWindow
  {
    internal NfnAudioPagingWindow(NfnAudioPagingWindowViewModel viewModel)
    {
      Owner = Application.Current.MainWindow;
      DataContext = viewModel;

      viewModel.Exit += (sender, e) => Application.Current.InvokeUiIdle(Close);
      InitializeComponent();
    }
  }
}
