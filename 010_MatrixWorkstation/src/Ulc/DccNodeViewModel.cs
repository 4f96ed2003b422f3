/*
 * Pairs a node address with its display text, which ToString returns so list controls relying on
 * ToString show it.
 */
using Prism.Mvvm;

namespace Matrix.Workstation.Ulc
{
    internal sealed class DccNodeViewModel : BindableBase
    {
        public DccNodeViewModel( string nodeAddress, string description )
        {
            NodeAddress = nodeAddress;
            Description = description;
        }

        public string NodeAddress { get; }

        public string Description { get; }

        public override string ToString()
        {
            return Description;
        }
    }
}
