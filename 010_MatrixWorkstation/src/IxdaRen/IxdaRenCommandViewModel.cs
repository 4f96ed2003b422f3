/*
 * Wraps one command for binding and pairs it with the device it applies to. Its ICommand hands
 * this wrapper back to the execute callback, so the handler gets both the command type and the
 * device id.
 */
using System;
using System.Windows.Input;

using Matrix.Common;

namespace Matrix.Workstation.IxdaRen
{
    internal sealed class IxdaRenCommandViewModel
    {
        public IxdaRenCommand Model { get; set; }

        public IxdaRenCommandViewModel(IxdaRenCommand model, string deviceId, Action<IxdaRenCommandViewModel> execute)
        {
            Model = model;
            DeviceId = deviceId;
            Command = new DelegateCommand(() => execute(this));
        }

        public IxdaRenRequestType CommandType => Model.CommandType;
        public string DeviceId { get; }
        public string Name => Model.Name;
        public bool HasConfirmation => Model.HasConfirmation;
        public ICommand Command { get; }
    }
}
