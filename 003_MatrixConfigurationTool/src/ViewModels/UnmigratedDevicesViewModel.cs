using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Matrix.Common;
using Prism.Mvvm;

namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    /// Moves by hand the devices whose addresses a node migration could not translate: each gets
    /// a new point address on the chosen node. Devices left without one stay where they are.
    /// </summary>
    internal sealed class UnmigratedDevicesViewModel : BindableBase
    {
        public UnmigratedDevicesViewModel(IMatrixDB matrixDb, IEnumerable<DbDevice> unmigratedDevices)
        {
            MatrixDb = matrixDb;
            Devices = unmigratedDevices.Select(d => new UnmigratedDeviceViewModel(d)).ToList();

            var nodes = MatrixDb.GetNetworkList().ToList()
                .Where(n => n.NetworkType == DbNetworkType.Nfn)
                .SelectMany(n => MatrixDb.GetNodeList(n.NetworkNum).ToList())
                .Select(n => new UnmigratedDevicesNodeViewModel(n))
                .ToList();
            Node = new SingleSelectionViewModel<UnmigratedDevicesNodeViewModel>(nodes.FirstOrDefault(), nodes);

            SubmitCommand = new DelegateCommand(Submit);
            CloseCommand = new DelegateCommand(() => Close?.Invoke(this, EventArgs.Empty));
        }

        public event EventHandler Close;

        private IMatrixDB MatrixDb { get; }

        public IReadOnlyList<UnmigratedDeviceViewModel> Devices { get; }

        public SingleSelectionViewModel<UnmigratedDevicesNodeViewModel> Node { get; }

        public ICommand SubmitCommand { get; }

        public ICommand CloseCommand { get; }

        /// <summary>
        /// A device is moved only to an address that no device of the node has yet.
        /// </summary>
        private void Submit()
        {
            if (Node.Value != null)
            {
                foreach (var device in Devices.Where(d => !string.IsNullOrWhiteSpace(d.NewAddress)))
                {
                    var existing = new DbDevice();
                    var moved = device.Device;
                    if (!MatrixDb.GetDevice(ref existing, Node.Value.NetworkNum, Node.Value.Address, device.NewAddress.Trim()))
                    {
                        MatrixDb.MoveDeviceNode(ref moved, Node.Value.NetworkNum, Node.Value.Address, device.NewAddress.Trim());
                    }
                }
            }

            Close?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// A device that was not migrated, with the point address the user gives it.
    /// </summary>
    internal sealed class UnmigratedDeviceViewModel
    {
        public UnmigratedDeviceViewModel(DbDevice device)
        {
            Device = device;
        }

        public DbDevice Device { get; }

        public string NodeAddress => Device.NodeAddress;

        public string Address => Device.Address;

        public string Description => Device.Description;

        public string NewAddress { get; set; }
    }

    /// <summary>
    /// A node of an NFN network that the devices can move to.
    /// </summary>
    internal sealed class UnmigratedDevicesNodeViewModel
    {
        public UnmigratedDevicesNodeViewModel(DbNode node)
        {
            NetworkNum = node.NetworkNum;
            Address = node.Address;
            Name = node.Address.AppendIfNotEmpty(node.Description, " - {0}");
        }

        public int NetworkNum { get; }

        public string Address { get; }

        public string Name { get; }
    }
}
