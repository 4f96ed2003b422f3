// Stand-in: an event record of a panel as the native kernel reports it (LdcSharedKernel). The code
// built so far only passes it on, so it has no fields yet.
namespace Matrix.Common.Interop.LdcSharedKernel
{
    public struct EvntPlStructEvent
    {
    }
}
