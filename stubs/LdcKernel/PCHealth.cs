// Stand-in: the PC's hardware sensors and buzzer (the fan and CPU temperature monitor of the
// workstation PC), a device. None is read here: the fan and the temperature stay normal until a
// test sets them through SetFanTrouble / SetTemperatureTrouble, which raise the change as Service would.
using System;

namespace Matrix.Common
{
    public sealed class PCHealth
    {
        public event EventHandler HasFanTroubleChanged;

        public event EventHandler HasTemperatureTroubleChanged;

        public bool HasFanTrouble { get; private set; }

        public bool HasTemperatureTrouble { get; private set; }

        /// <summary>The buzzer that sounds while the workstation's UI does not answer.</summary>
        public bool IsAudibleActive { get; set; }

        /// <summary>Whether the fan and temperature are watched.</summary>
        public bool IsMonitoringEnabled { get; set; }

        /// <summary>Reads the sensors; there are none here.</summary>
        public void Service()
        {
        }

        public void SetFanTrouble(bool value)
        {
            HasFanTrouble = value;
            HasFanTroubleChanged?.Invoke(this, EventArgs.Empty);
        }

        public void SetTemperatureTrouble(bool value)
        {
            HasTemperatureTrouble = value;
            HasTemperatureTroubleChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
