/*
 * Pairs a display name with the ICommand it runs; both are set once in the constructor and never
 * change.
 */
using System.Windows.Input;

namespace Matrix.Workstation.ViewModels
{
    internal sealed class NfnCommandViewModel
    {
        public NfnCommandViewModel(string name, ICommand command)
        {
            Name = name;
            Command = command;
        }

        public string Name { get; }

        public ICommand Command { get; }
    }
}
