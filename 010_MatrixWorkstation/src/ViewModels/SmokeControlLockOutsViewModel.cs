using Matrix.Common;
using Matrix.Common.Db;
using Prism.Mvvm;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Matrix.Workstation.ViewModels
{
	/// <summary>
	/// ViewModel for SmokeControlNetworkModel.
	/// </summary>
	internal sealed class SmokeControlNetworkViewModel
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SmokeControlNetworkViewModel"/> class.
		/// </summary>
		private SmokeControlNetworkViewModel()
		{
			// Id stays 0 here, so HasValue (which needs Id above 1) treats this network as
			// unassigned even though a device is selected.
			this.Name = "(None)".Translate(3109);
			// The single "(None)" node and device mean that picking this network cascades to
			// "(None)" entries instead of leaving Node and Device null.
			this.Nodes.Add(new SmokeControlNodeViewModel("(None)".Translate(3109), this));
			this.Nodes.First().Devices.Add(new SmokeControlDeviceViewModel("(None)".Translate(3109), this.Nodes.First()));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SmokeControlNetworkViewModel"/> class with an <see cref="INetwork"/> instance.
		/// </summary>
		/// <param name="network">Network object. Can't be null.</param>
		public SmokeControlNetworkViewModel(INetwork network)
		{
			// Id is matched against the stored lockout network number when an existing lockout is
			// loaded.
			this.Id = network.Address;
			this.Name = network.Name;

			// populate nodes
			this.Nodes = network.Nodes.Where(n => Nfn.IsNode(n.Address)).Select(n => new SmokeControlNodeViewModel(n, this)).OrderBy(n => n.Address).ToObservableCollection();
		}

		/// <summary>
		/// Gets a new "(None)" network.
		/// </summary>
		public static SmokeControlNetworkViewModel None => new SmokeControlNetworkViewModel();

		/// <summary>
		/// Gets the network address.
		/// </summary>
		public int Id { get; }

		/// <summary>
		/// Gets the network name.
		/// </summary>
		public string Name { get; }

		/// <summary>
		/// Gets the list of <see cref="SmokeControlNodeViewModel"/> objects.
		/// </summary>
		public IList<SmokeControlNodeViewModel> Nodes { get; } = new System.Collections.ObjectModel.ObservableCollection<SmokeControlNodeViewModel>();
	}

	/// <summary>
	/// ViewModel for SmokeControlNodeModel.
	/// </summary>
	internal sealed class SmokeControlNodeViewModel
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SmokeControlNodeViewModel"/> class.
		/// </summary>
		/// <param name="node">Node object. Can't be null.</param>
		/// <param name="network">The network view model.</param>
		public SmokeControlNodeViewModel(INode node, SmokeControlNetworkViewModel network)
		{
			this.Address = node.Address;
			// The display name combines the address with the description, using the " - {0}"
			// format.
			this.Name = node.Address.AppendIfNotEmpty(node.Description, " - {0}");
			this.Network = network;

			// populate devices
			this.Devices = node.Devices.Where(d => this.IsZoneOrModule(d.Address)).Select(d => new SmokeControlDeviceViewModel(d, this)).OrderBy(d => d.Address).ToObservableCollection();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SmokeControlNodeViewModel"/> class.
		/// </summary>
		/// <param name="address">Node address. Can't be empty.</param>
		/// <param name="network">The network view model.</param>
		public SmokeControlNodeViewModel(string address, SmokeControlNetworkViewModel network)
		{
			// Stands in for a stored node that is absent from the loaded network. Devices starts
			// empty and gets a placeholder device added afterwards.
			this.Address = address;
			this.Name = address;
			this.Network = network;
		}

		/// <summary>
		/// Gets the node address.
		/// </summary>
		public string Address { get; }

		/// <summary>
		/// Gets the node name.
		/// </summary>
		public string Name { get; }

		/// <summary>
		/// Gets the <see cref="SmokeControlNetworkViewModel"/> object.
		/// </summary>
		public SmokeControlNetworkViewModel Network { get; }

		/// <summary>
		/// Gets the list of <see cref="SmokeControlDeviceViewModel"/> objects.
		/// </summary>
		public IList<SmokeControlDeviceViewModel> Devices { get; } = new System.Collections.ObjectModel.ObservableCollection<SmokeControlDeviceViewModel>();

		/// <summary>
		/// Only zones and modules can be chosen as lockout devices. All other device types are
		/// filtered out.
		/// </summary>
		private bool IsZoneOrModule(string address)
		{
			return Matrix.Common.Nfn.IsZone(address) || Matrix.Common.Nfn.IsModule(address);
		}
	}

	/// <summary>
	/// ViewModel for SmokeControlDeviceModel.
	/// </summary>
	internal sealed class SmokeControlDeviceViewModel
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SmokeControlDeviceViewModel"/> class.
		/// </summary>
		/// <param name="device">Device object. Can't be null.</param>
		/// <param name="node">The node view model.</param>
		public SmokeControlDeviceViewModel(IDevice device, SmokeControlNodeViewModel node)
		{
			this.Address = device.Address;
			this.Name = device.Address.AppendIfNotEmpty(device.Description, " - {0}");
			this.Node = node;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SmokeControlDeviceViewModel"/> class.
		/// </summary>
		/// <param name="address">Device address. Can't be empty.</param>
		/// <param name="node">The node view model.</param>
		public SmokeControlDeviceViewModel(string address, SmokeControlNodeViewModel node)
		{
			this.Address = address;
			this.Name = address;
			this.Node = node;
		}

		/// <summary>
		/// Gets the device address.
		/// </summary>
		public string Address { get; }

		/// <summary>
		/// Gets the device name.
		/// </summary>
		public string Name { get; }

		/// <summary>
		/// Gets the <see cref="SmokeControlNodeViewModel"/> object.
		/// </summary>
		public SmokeControlNodeViewModel Node { get; }
	}

	/// <summary>
	/// ViewModel for SmokeControlLockOutDeviceModel.
	/// </summary>
	internal sealed class SmokeControlLockOutDeviceViewModel : BindableBase
	{
		private SmokeControlNetworkViewModel _network;
		private SmokeControlNodeViewModel _node;
		private SmokeControlDeviceViewModel _device;

		/// <summary>
		/// Initializes a new instance of the <see cref="SmokeControlLockOutDeviceViewModel"/> class.
		/// </summary>
		/// <param name="networks">Networks.</param>
		public SmokeControlLockOutDeviceViewModel(IReadOnlyCollection<SmokeControlNetworkViewModel> networks)
		{
			this.Networks = networks;
			// The Network setter cascades to the first node and then the first device. With no
			// networks, all three stay null.
			this.Network = this.Networks.FirstOrDefault();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SmokeControlLockOutDeviceViewModel"/> class.
		/// </summary>
		/// <param name="model">Device model. Can't be null.</param>
		/// <param name="networks">Networks.</param>
		public SmokeControlLockOutDeviceViewModel(SmokeControlLockOutDevice model, IReadOnlyCollection<SmokeControlNetworkViewModel> networks)
		{
			this.Id = model.Id;
			this.IsLocalControl = model.IsLocalControl;
			this.Networks = networks;
			// The order matters. Each assignment below cascades to the first child, and the stored
			// value then overwrites it. If no network matches, Network, Node, Device and
			// WorkstationLabel all stay null.
			this.Network = networks.FirstOrDefault(n => n.Id == model.Network);
			if (this.Network != null)
			{
				this.Node = this.Network?.Nodes.FirstOrDefault(n => n.Address == model.Node);
				if (this.Node == null)
				{
					// Assigning this node cascades Device to null because its device list is
					// empty, so the placeholder device below is always created for it.
					this.Node = new SmokeControlNodeViewModel(model.Node, this.Network);
					// The placeholder is inserted into the shared network's node list, so every
					// lockout built from the same networks collection sees it too.
					this.Network.Nodes.InsertSorted(this.Node, n => n.Name);
				}

				this.Device = this.Node?.Devices.FirstOrDefault(d => d.Address == model.Device);
				if (this.Device == null)
				{
					this.Device = new SmokeControlDeviceViewModel(model.Device, this.Node);
					// Node is never null here, because it was either found or created above.
					this.Node.Devices.InsertSorted(this.Device, d => d.Name);
				}

				// The label is kept only when the stored network still exists.
				this.WorkstationLabel = model.WorkstationLabel;
			}
		}

		/// <summary>
		/// Gets device id.
		/// </summary>
		public int Id { get; }

		/// <summary>
		/// Gets a value indicating whether the device is a local control.
		/// </summary>
		public bool IsLocalControl { get; }

		/// <summary>
		/// Gets a value indicating whether device is actually assigned.
		/// </summary>
		public bool HasValue => this.Device != null && this.Network.Id > 1;

		/// <summary>
		/// Gets networks.
		/// </summary>
		public IEnumerable<SmokeControlNetworkViewModel> Networks { get; }

		/// <summary>
		/// Gets or sets the workstation label.
		/// </summary>
		public string WorkstationLabel { get; set; }

		/// <summary>
		/// Gets or sets the <see cref="SmokeControlNetworkViewModel"/> object.
		/// </summary>
		public SmokeControlNetworkViewModel Network
		{
			get
			{
				return this._network;
			}

			set
			{
				// SetProperty returns false when the network is unchanged, so reselecting it keeps
				// the current node and device.
				if (this.SetProperty(ref this._network, value))
				{
					// Changing the network resets the node, and that resets the device. An empty
					// network leaves both null.
					this.Node = this.Network?.Nodes.FirstOrDefault();
				}
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="SmokeControlNodeViewModel"/> object.
		/// </summary>
		public SmokeControlNodeViewModel Node
		{
			get
			{
				return this._node;
			}

			set
			{
				if (this.SetProperty(ref this._node, value))
				{
					this.Device = this.Node?.Devices.FirstOrDefault();
				}
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="SmokeControlDeviceViewModel"/> object.
		/// </summary>
		public SmokeControlDeviceViewModel Device
		{
			get
			{
				return this._device;
			}

			set
			{
				// This is the end of the cascade; setting a device changes nothing else.
				this.SetProperty(ref this._device, value);
			}
		}
	}
}
