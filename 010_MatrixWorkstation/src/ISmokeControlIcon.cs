/*
 * Describes a smoke control icon: its id, its caption, its state (Auto, On or Off) and that
 * state's name, its trouble event, its on and off verification flags, and whether it is a smoke
 * control screen.
 */
using Matrix.Common.Db;

namespace Matrix.Workstation
{
    public enum SmokeControlIconState
    {
        Auto,
        On,
        Off
    }

    internal interface ISmokeControlIcon
    {
        int Id { get; }
        string Caption { get; }
        SmokeControlIconState State { get; }
        string StateName { get; }
        IEvent TroubleEvent { get; }

        bool IsOnVerified { get; }
        bool IsOffVerified { get; }
        bool IsSmokeControlScreen { get; }
    }
}
