/*
 * Holds one node's address, whether it counts as a control center, and whether it has control.
 */
namespace Matrix.Workstation.Ulc
{
    internal sealed class DccNode
    {
        public DccNode( string address, bool isControlCenter )
        {
            Address = address;
            IsControlCenter = isControlCenter;
        }

        public string Address { get; }

        public bool IsControlCenter { get; set; }

        public bool HasControl { get; set; }
    }
}
