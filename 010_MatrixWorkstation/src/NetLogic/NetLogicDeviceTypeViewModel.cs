/*
 * Holds one device type, keyed by type id; the cache uses id -1 for any type.
 */
namespace Matrix.Workstation.NetLogic
{
    internal sealed class NetLogicDeviceTypeViewModel : NamedValue
    {
        public NetLogicDeviceTypeViewModel(int id, string name) : base(id, name) { }
    }
}
