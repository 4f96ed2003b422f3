/*
 * Base type for every item in the net logic equation tree. It exposes the editing commands an item
 * can offer, with protected setters so each derived item creates and wires its own command
 * instances.
 */
using Prism.Commands;
using Prism.Mvvm;

namespace Matrix.Workstation.NetLogic
{
    internal abstract class NetLogicEquationTreeItemViewModel : BindableBase
    {
        public DelegateCommand AddCommand { get; protected set; }
        public DelegateCommand InsertCommand { get; protected set; }
        public DelegateCommand RemoveCommand { get; protected set; }
        public DelegateCommand InvertCommand { get; protected set; }
        public DelegateCommand AndCommand { get; protected set; }
        public DelegateCommand OrCommand { get; protected set; }
        public DelegateCommand IndentCommand { get; protected set; }
        public DelegateCommand UnindentCommand { get; protected set; }
    }
}
