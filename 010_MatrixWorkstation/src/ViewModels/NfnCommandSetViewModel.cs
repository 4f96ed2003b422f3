/*
 * Holds the commands offered for one node: a refresh command, a walk-test command and a list of
 * per-object commands, all fixed once the constructor has run.
 */
using System.Collections.Generic;
using System.Linq;

namespace Matrix.Workstation.ViewModels
{
    internal sealed class NfnCommandSetViewModel
    {
        public NfnCommandSetViewModel(
            NfnCommandViewModel refresh, 
            NfnCommandViewModel walkTest, 
            IEnumerable<NfnCommandViewModel> objectCommands)
        {
            RefreshCommand = refresh;
            WalkTestCommand = walkTest;
            // ToList copies the sequence into a new list once, so later changes to the source
            // sequence are not seen here.
            ObjectCommands = objectCommands.ToList();
        }

        public NfnCommandViewModel RefreshCommand { get; }

        public NfnCommandViewModel WalkTestCommand { get; }

        public IReadOnlyCollection<NfnCommandViewModel> ObjectCommands { get; }
    }
}
