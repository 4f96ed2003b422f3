/*
 * A named node in a screen folder tree; each node owns a mutable list of child nodes that starts
 * empty.
 */
namespace Matrix.Workstation.History.ViewModels
{
  using Matrix.Common;
  using System.Collections.Generic;

  internal sealed class ScreenViewModel
  {
    public ScreenViewModel(string name)
    {
      Name = name;
    }

    public string Name { get; }

    public ICollection<ScreenViewModel> Screens { get; } = new List<ScreenViewModel>();
  }
}
