/*
 * Offers a single LogOff operation that takes no arguments and returns nothing.
 */
using Matrix.Common;

namespace Matrix.Workstation
{
    internal interface IPCLogOff
    {
        void LogOff();
    }
}
