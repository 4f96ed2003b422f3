/*
 * Tracks whether the node hosting this workstation's local smoke control device has control, and
 * sends activate or deactivate commands to that device. The command path and the HasNodeControl
 * calculation both use the first lockout device flagged IsLocalControl in WorkstationData.
 * HasNodeControl is recomputed when the lockout device list changes or a node update arrives for
 * that device's node.
 */
using System;
using System.Windows;
using System.Windows.Interactivity;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Workstation.Users;
using Prism.Commands;
using System.Reactive.Linq;
using Prism.Mvvm;
using Matrix.Common.Interop.LdcSharedKernel;
using System.Linq;

namespace Matrix.Workstation
{
    internal sealed class SmokeControlControlCommand
    {
        private bool _hasNodeControl = false;

        public SmokeControlControlCommand(
            WorkstationData workstationData,
            LogClientController client,
            IMatrixDataCache matrixDataCache,
            IObservable<NodeUpdateEvent> nodeUpdateEvent
        )
        {
            WorkstationData = workstationData;
            Client = client;
            MatrixDataCache = matrixDataCache;
            NodeUpdateEvent = nodeUpdateEvent;

            WorkstationData.SmokeControlLockOutDevicesChanged += UpdateHasNodeControl;
            NodeUpdateEvent.Select(e => e.Node)
                           .Subscribe(OnNodeUpdate);
            // Computed once here so HasNodeControl is already correct before any list change or
            // node update fires.
            UpdateHasNodeControl();
        }

        private WorkstationData WorkstationData { get; }
        private LogClientController Client { get; }
        private IMatrixDataCache MatrixDataCache { get; }
        private IObservable<NodeUpdateEvent> NodeUpdateEvent { get; }

        public bool HasNodeControl
        {
            get => _hasNodeControl;
            // SetField is given the callback that raises HasNodeControlChanged.
            set => ObjectExtensions.SetField(ref _hasNodeControl, value, () => HasNodeControlChanged?.Invoke(this, EventArgs.Empty));
        }

        public event EventHandler HasNodeControlChanged;

        public void EnableControl()
        {
            SendControlCommand("Smoke Control Activate".Translate(11017), Client.Activate);
        }

        public void DisableControl()
        {
            SendControlCommand("Smoke Control Deactivate".Translate(11018), Client.Deactivate);
        }

        /// <summary>
        /// clientCommand receives network, node, device and the translated command name in that
        /// order; with no local control device nothing is sent and no error is raised.
        /// </summary>
        private void SendControlCommand(string name, Action<int, string, string, string> clientCommand)
        {
            var device = WorkstationData.SmokeControlLockOutDevices
                                        .FirstOrDefault(d => d.IsLocalControl);
            if (device == null)
            {
                return;
            }
            clientCommand(device.Network, device.Node, device.Device, name);
        }

        private void UpdateHasNodeControl(object sender = null, EventArgs e = null)
        {
            var device = WorkstationData.SmokeControlLockOutDevices
                                        .FirstOrDefault(d => d.IsLocalControl);
            // With no local control device, nothing gates control, so the result is true.
            // Otherwise the device's node must be in the cache and report HasControl; a missing
            // node gives false.
            HasNodeControl = device == null || MatrixDataCache.GetNode(Node.GetKey(device.Network, device.Node))?.HasControl == true;
        }

        private void OnNodeUpdate(INode node)
        {
            var result = WorkstationData.SmokeControlLockOutDevices
                                        .FirstOrDefault(d => d.IsLocalControl);
            // Only updates for the node of the local control device matter; the key is built with
            // Node.GetKey exactly as in UpdateHasNodeControl, so the two checks agree.
            if (result != null && node.Key == Node.GetKey(result.Network, result.Node))
            {
                UpdateHasNodeControl();
            }
        }
    }
}
