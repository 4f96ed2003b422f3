/*
 * Pairs a keyboard key with the command it triggers; both are fixed at construction.
 */
using System.Windows.Input;

namespace Matrix.Common.Ui.ViewModels
{
    internal sealed class KeyCommand
    {
        public KeyCommand(Key key, ICommand command)
        {
            Key = key;
            Command = command;
        }

        public Key Key { get; }
        public ICommand Command { get; }
    }
}
