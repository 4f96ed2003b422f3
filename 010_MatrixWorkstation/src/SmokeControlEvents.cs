/*
 * Message types exchanged through the event aggregator for smoke-control widgets: a widget click,
 * a command execution, a restoration message and an icon double-click. Their constructors are
 * internal, so only this assembly can create them. Message and SmokeControlCommand are public
 * fields that can be reassigned after construction.
 */
using Matrix.Common.Db;
using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation
{
    sealed class WidgetClickEvent
    {
        internal WidgetClickEvent(int deviceId, int deviceType, bool isClickedForActivation)
        {
            DeviceId = deviceId;
            DeviceType = deviceType;
            IsClickedForActivation = isClickedForActivation;
        }

        public int DeviceId { get; }

        public int DeviceType { get; }

        public bool IsClickedForActivation { get; }
    }

    /// <summary>
    /// Published by the smoke-control commands on the UI dispatcher after the outputs have been
    /// switched and before the command is saved.
    /// </summary>
    sealed class SmokeControlCommandExecutionEvent
    {
        public SmokeControlDeviceMode SmokeControlCommand;

        internal SmokeControlCommandExecutionEvent(IDevice smokeControlDevice, SmokeControlDeviceMode smokeControlCommand)
        {
            SmokeControlDevice = smokeControlDevice;
            SmokeControlCommand = smokeControlCommand;
        }

        public IDevice SmokeControlDevice { get; }
    }

    sealed class SmokeControlRestorationEvent
    {
        public string Message;

        internal SmokeControlRestorationEvent(IDevice smokeControlDevice, string message)
        {
            SmokeControlDevice = smokeControlDevice;
            Message = message;
        }

        public IDevice SmokeControlDevice { get; }
    }

    sealed class IconDoubleClickEvent
    {
        internal IconDoubleClickEvent(int deviceId, int deviceType)
        {
            DeviceId = deviceId;
            DeviceType = deviceType;
        }

        public int DeviceId { get; }

        public int DeviceType { get; }
    }

}
