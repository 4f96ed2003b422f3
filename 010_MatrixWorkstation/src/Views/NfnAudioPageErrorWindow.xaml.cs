/*
 * Error window that displays its view model, which is assigned as the data context after
 * InitializeComponent.
 */
using System.Windows;
using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation.Views
{
  public sealed partial class NfnAudioPageErrorWindow
  {
    internal NfnAudioPageErrorWindow(NfnAudioPagingErrorWindowViewModel viewModel)
    {
      InitializeComponent();
      DataContext = viewModel;
    }
  }
}
