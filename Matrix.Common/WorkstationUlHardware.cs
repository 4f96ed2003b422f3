// Stand-in: the check that this PC is the UL-listed workstation hardware, which reads the PC's
// board through the native kernel (a device). It is not available, so the hardware is never
// verified and every check that needs it stays in force.
namespace Matrix.Common
{
    public static class WorkstationUlHardware
    {
        public static bool IsVerified => false;
    }
}
