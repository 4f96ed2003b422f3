/*
 * Supplies a SystemResetMode through GetModifier and raises Changed for listeners.
 */
using System;

namespace Matrix.Workstation.Commands
{
    
    public interface ISystemResetModeModifier
    {
        event EventHandler Changed;
        SystemResetMode GetModifier();
    }
}
