/*
 * Builds the named commands available for a given smoke control device.
 */
using System.Collections.Generic;
using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation
{
    internal interface ISmokeControlCommander
    {
        IEnumerable<INamedCommand> GetCommands(IDevice smokeControlDevice);
    }
}
