/*
 * Command set offered for one walk-test column; the hide and show-all commands stay null when the
 * pane decides they do not apply.
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace Matrix.Workstation.ViewModels
{
    internal sealed class WalkTestEventCommandsViewModel
    {
        public WalkTestEventCommandsViewModel()
        {
            this.FilterCommands = new List<INamedCommand>();
        }

        public ICollection<INamedCommand> FilterCommands { get; set; }

        public ICommand HideColumnCommand { get; set; }

        public ICommand ShowAllColumnsCommand { get; set; }
    }
}
