/*
 * Holds one device command offered for an output, keyed by its action number.
 */
namespace Matrix.Workstation.NetLogic
{
    internal sealed class NetLogicActionViewModel : NamedValue
    {
        public NetLogicActionViewModel(int id, string name) : base(id, name) { }
    }
}
