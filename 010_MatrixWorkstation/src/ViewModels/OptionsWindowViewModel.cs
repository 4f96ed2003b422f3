/*
 * View models for an options window: pager and email recipients, output formats and status class
 * text, selectable monitoring profiles and times, smoke control key mappings, and a device
 * locator. Recipient and text view models push every real edit to an owning group through its
 * HasChanges flag, and some setters also reset or refresh related values. Smoke control selection
 * cascades from network to node to device, so choosing a parent always picks a first child.
 * DeviceLocator uses Rx observables to load a root tree, then loads each subtree of a located item
 * in turn, and emits one DeviceLocation with the items gathered so far.
 */
using Matrix.Common;
using Matrix.Common.Db;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Matrix.Workstation.ViewModels
{
	#region PagerViewModel

	///<remarks>Used by OptionsWindow. Expects to be created by its Owner.</remarks>
	internal sealed class PagerViewModel : BindableBase
	{
		/// <summary>
		/// Backing fields are only written through SetProperty, so PropertyChanged is raised only
		/// when a value really differs.
		/// </summary>
		string _name, _phone, _pin;
		bool _enabled, _allDay;
		TimeOptionViewModel _startTime, _stopTime;
		OptionsMonitoringProfileViewModel _monitoringProfile;
		OutputFormatViewModel _outputFormat;

		/// <summary>
		/// Every setter dereferences Owner, so it must be non-null for the life of the recipient.
		/// </summary>
		PagerOptionsGroupViewModel Owner { get; }

		public PagerViewModel(PagerOptionsGroupViewModel owner) { Owner = owner; }

		/// <summary>
		/// SetProperty returns true only on a real change, and |= never clears the flag; assigning
		/// the same name again leaves Owner.HasChanges as it was.
		/// </summary>
		public string Name       { get { return _name;       } set { Owner.HasChanges |= SetProperty(ref _name,       value); } }
		public string Phone      { get { return _phone;      } set { Owner.HasChanges |= SetProperty(ref _phone,      value); } }
		public string Pin        { get { return _pin;        } set { Owner.HasChanges |= SetProperty(ref _pin,        value); } }
		public bool Enabled      { get { return _enabled;    } set { Owner.HasChanges |= SetProperty(ref _enabled,    value); } }
		public bool AllDay
		{
			get { return _allDay; }

			set
			{
				// When AllDay flips either way, both times reset to the owner's first TimeOptions
				// entry, or null if that list is empty.
				if (SetProperty(ref _allDay, value))
				{
					Owner.HasChanges = true;
					StartTime = Owner.TimeOptions.FirstOrDefault();
					StopTime = Owner.TimeOptions.FirstOrDefault();
				}
			}
		}
		public TimeOptionViewModel StartTime { get { return _startTime; } set { Owner.HasChanges |= SetProperty(ref _startTime, value); } }
		public TimeOptionViewModel StopTime  { get { return _stopTime;  } set { Owner.HasChanges |= SetProperty(ref _stopTime,  value); } }
		public OptionsMonitoringProfileViewModel MonitoringProfile { get { return _monitoringProfile; } set { Owner.HasChanges |= SetProperty(ref _monitoringProfile,  value); } }

		public OutputFormatViewModel OutputFormat
		{
			get { return _outputFormat; }

			set
			{
				// HasChanges is set before UpdateSampleText, and the refresh is skipped when the
				// same format is assigned again.
				if (SetProperty(ref _outputFormat, value))
				{
					Owner.HasChanges = true;
					Owner.UpdateSampleText();
				}
			}
		}
	}

	#endregion



	#region EmailViewModel

	///<remarks>Used by OptionsWindow. Expects to be created by its Owner.</remarks>
	internal sealed class EmailViewModel : BindableBase
	{
		string _name, _address;
		bool _linkedMedia, _sms, _screenShot, _enabled, _allDay, _enableEmailScreenShot;
		TimeOptionViewModel _startTime, _stopTime;
		OptionsMonitoringProfileViewModel _monitoringProfile;
		OutputFormatViewModel _outputFormat;

		EmailOptionsGroupViewModel Owner { get; }

		public EmailViewModel(EmailOptionsGroupViewModel owner) { Owner = owner; }

		public string Name        { get { return _name;        } set { Owner.HasChanges |= SetProperty(ref _name,        value); } }
		public string Address     { get { return _address;     } set { Owner.HasChanges |= SetProperty(ref _address,     value); } }
		public bool Enabled       { get { return _enabled;     } set { Owner.HasChanges |= SetProperty(ref _enabled,     value); } }
		public bool EnableEmailScreenShot { get { return _enableEmailScreenShot; } set { Owner.HasChanges |= SetProperty(ref _enableEmailScreenShot, value); } }
		public bool AllDay
		{
			get { return _allDay; }

			set
			{
				// Same reset as the pager: a change of AllDay puts StartTime and StopTime back to
				// the owner's first time option.
				if (SetProperty(ref _allDay, value))
				{
					Owner.HasChanges = true;
					StartTime = Owner.TimeOptions.FirstOrDefault();
					StopTime = Owner.TimeOptions.FirstOrDefault();
				}
			}
		}
		public TimeOptionViewModel StartTime { get { return _startTime; } set { Owner.HasChanges |= SetProperty(ref _startTime, value); } }
		public TimeOptionViewModel StopTime  { get { return _stopTime;  } set { Owner.HasChanges |= SetProperty(ref _stopTime,  value); } }
		public OptionsMonitoringProfileViewModel MonitoringProfile { get { return _monitoringProfile; } set { Owner.HasChanges |= SetProperty(ref _monitoringProfile,  value); } }

		public OutputFormatViewModel OutputFormat { get { return _outputFormat; } set
		{
			if (SetProperty(ref _outputFormat, value))
			{
				Owner.HasChanges = true;
				Owner.UpdateSampleText();
			}
		} }

		public bool LinkedMedia
		{
			get { return _linkedMedia; }

			set
			{
				// LinkedMedia and Sms exclude each other. Setting LinkedMedia true turns Sms into
				// Sms & false, so it becomes false. Setting LinkedMedia false leaves Sms
				// unchanged, since x & true is x.
				if (SetProperty(ref _linkedMedia, value))
				{
					Owner.HasChanges = true;
					Sms &= !value;
				}
			}
		}

		public bool Sms
		{
			get { return _sms; }

			set
			{
				// The mutual clearing stops after one round. Sms = true clears LinkedMedia; that
				// setter then computes Sms & !false, which is still true, so SetProperty reports
				// no change.
				if (SetProperty(ref _sms, value))
				{
					Owner.HasChanges = true;
					LinkedMedia &= !value;
				}
			}
		}

		public bool ScreenShot { get { return _screenShot; } set
		{
			// ScreenShot only records the edit and has no side effects on other options.
			if (SetProperty(ref _screenShot, value))
			{
				Owner.HasChanges = true;
			}
		} }
	}

	#endregion



	#region OptionsMacroViewModel

	///<remarks>Used by OptionsWindow.</remarks>
	internal sealed class OptionsMacroViewModel : NamedValue
	{
		public OptionsMacroViewModel(int id, string name) : base(id, name) {}
	}

	#endregion



	#region OutputFormatViewModel

	///<remarks>Used by OptionsWindow. Expects to be created by a PagerViewModel or EmailViewModel.</remarks>
	internal sealed class OutputFormatViewModel : BindableBase
	{
		/// <summary>
		/// The ordered fields that make up this format; changes to it drive HasUserDefinedField.
		/// </summary>
		public ObservableCollection<OutputFormatFieldViewModel> Fields { get; } = new ObservableCollection<OutputFormatFieldViewModel>();

		public ObservableCollection<StatusClassTextViewModel> StatusClassText { get; } = new ObservableCollection<StatusClassTextViewModel>();

		public OutputFormatViewModel(string name)
		{
			Name = name;
			// HasUserDefinedField is computed, so any add, remove or reset of Fields raises its
			// change notification by hand for bindings.
			Fields.CollectionChanged += delegate { OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("HasUserDefinedField")); };
		}

		public string Name { get; }

		/// <summary>
		/// True when any field in Fields has Id 8; an empty list gives false.
		/// </summary>
		public bool HasUserDefinedField => Fields.Any(f => f.Id == 8);
	}

	#endregion



	#region OutputFormatFieldViewModel

	///<remarks>Used by OptionsWindow.</remarks>
	internal sealed class OutputFormatFieldViewModel : NamedValue
	{
		public OutputFormatFieldViewModel(int id, string name) : base(id, name) {}
	}

	#endregion


	#region StatusClassTextViewModel

	///<remarks>Used by OptionsWindow.</remarks>
	internal sealed class StatusClassTextViewModel : BindableBase
	{
		string _text;

		/// <summary>
		/// The text is written straight to the field, so building the item does not mark the owner
		/// as changed.
		/// </summary>
		public StatusClassTextViewModel(int id, string name, string text, OutputFormatOptionsGroupViewModel owner)
		{
			Id = id;
			Name = name;
			_text = text;
			Owner = owner;
		}

		OutputFormatOptionsGroupViewModel Owner { get; }

		public int Id { get; }

		public string Name { get; }

		/// <summary>
		/// Only edits made after construction set Owner.HasChanges.
		/// </summary>
		public string Text { get { return _text; } set { Owner.HasChanges |= SetProperty(ref _text, value); } }
	}

	#endregion



	#region OptionsMonitoringProfileViewModel

	///<remarks>Used by OptionsWindow.</remarks>
	internal sealed class OptionsMonitoringProfileViewModel : NamedValue
	{
		/// <summary>
		/// Takes its Id and Name from the given MonitoringProfile.
		/// </summary>
		public OptionsMonitoringProfileViewModel(MonitoringProfile mp) : base(mp.Id, mp.Name) {}
	}

	#endregion



	#region TimeOptionViewModel

	///<remarks>Used by OptionsWindow.</remarks>
	internal sealed class TimeOptionViewModel : NamedValue
	{
		public TimeOptionViewModel(int hour, string name) : base(hour, name) {}

		/// <summary>
		/// The hour is stored as the NamedValue Id.
		/// </summary>
		public int Hour => Id;
	}

	#endregion


	#region SmokeControlKeyConfigurationViewModel

	///<remarks>Used by OptionsWindow.</remarks>
	internal sealed class SmokeControlKeyConfigurationViewModel : BindableBase
	{
		SmokeControlConfigurationNetworkViewModel _networkSmokeControl;
		SmokeControlNodeConfigurationViewModel    _nodeSmokeControl;
		SmokeControlDeviceConfigurationViewModel  _module;

		/// <summary>
		/// For a new mapping, picking the first network cascades through the Network and Node
		/// setters to that network's first node and first device.
		/// </summary>
		public SmokeControlKeyConfigurationViewModel(IReadOnlyCollection<SmokeControlConfigurationNetworkViewModel> networks)
		{
			// New type so we have no model, just the available networks (and nodes, devices).
			Networks = networks;
			Network = Networks.FirstOrDefault();
		}

		/// <summary>
		/// For a stored mapping, the network is found by Id. If no network matches, Network stays
		/// null, so Node and Module stay null too.
		/// </summary>
		public SmokeControlKeyConfigurationViewModel(SmokeControlKeyConfiguration model, IReadOnlyCollection<SmokeControlConfigurationNetworkViewModel> networks)
		{
			Id = model.Id;
			Networks = networks;

			// Assigning Network here also runs the cascade to a first node and device, but the
			// lookups below then overwrite those defaults.
			Network = networks.FirstOrDefault(n => n.Id == model.Network);
			if (Network != null)
			{
				// The node is matched on the stored address string.
				Node = Network?.Nodes.FirstOrDefault(n => n.Address == model.Node);
				if (Node == null)
				{
					// If we didn't find a match, add new node because it may not be in the loaded list
					// because the node doesn't have any devices or is not in the case data.
					// If we drop this setting it will free a key mapping that we may want to keep.
					Node = new SmokeControlNodeConfigurationViewModel(model.Node, Network);
					// A placeholder node is inserted with Name as the key, so it appears among
					// that network's node choices.
					Network.Nodes.InsertSorted(Node, n => n.Name);
				}

				// Module is matched by address within the chosen node; a node added above has no
				// devices, so it always gets a placeholder device.
				Module = Node?.Devices.FirstOrDefault(d => d.Address == model.Module);
				if (Module == null)
				{
					// If we didn't find a match, add new device because it may not be in the loaded list
					// because the node doesn't have any devices or is not in the case data.
					// If we drop this setting it will free a key mapping that we may want to keep.
					Module = new SmokeControlDeviceConfigurationViewModel(model.Module, Node);
					Node.Devices.InsertSorted(Module, d => d.Name);
				}
			}
		}

		public int Id { get; }

		/// <summary>
		/// Network.Id is read only once Module is non-null, and Id must be above 1.
		/// </summary>
		public bool HasValue => Module != null && Network.Id > 1;

		public IEnumerable<SmokeControlConfigurationNetworkViewModel> Networks { get; }

		/// <summary>
		/// Changing the network selects its first node, which in turn selects that node's first
		/// device; a null network clears both.
		/// </summary>
		public SmokeControlConfigurationNetworkViewModel Network { get { return _networkSmokeControl; } set
		{
			if(SetProperty(ref _networkSmokeControl, value))
			{
				Node = Network?.Nodes.FirstOrDefault();
			}
		} }

		public SmokeControlNodeConfigurationViewModel Node { get { return _nodeSmokeControl; } set
		{
			if(SetProperty(ref _nodeSmokeControl, value))
			{
				Module = Node?.Devices.FirstOrDefault();
			}
		} }
		public SmokeControlDeviceConfigurationViewModel Module { get { return _module; } set { SetProperty(ref _module, value); } }
	}

	#endregion



	#region SmokeControlConfigurationNetworkViewModel

	///<remarks>Used by OptionsWindow.</remarks>
	internal sealed class SmokeControlConfigurationNetworkViewModel
	{
		/// <summary>
		/// Each read builds a new instance, so two reads of None are never the same reference.
		/// </summary>
		public static SmokeControlConfigurationNetworkViewModel None => new SmokeControlConfigurationNetworkViewModel();

		/// <summary>
		/// The None network keeps the default Id 0 and holds one node with one device, all named by
		/// the same translated text, so each level of the cascade has something to select.
		/// </summary>
		private SmokeControlConfigurationNetworkViewModel()
		{
			// Create the special null network.
			Name = TranslatorExtensions.Translate("(None)", 3109);
			Nodes.Add(new SmokeControlNodeConfigurationViewModel(TranslatorExtensions.Translate("(None)", 3109), this));
			// Manually create the null network and node because we always need to have something selected.
			Nodes.First().Devices.Add(new SmokeControlDeviceConfigurationViewModel(TranslatorExtensions.Translate("(None)", 3109), Nodes.First()));
		}

		public SmokeControlConfigurationNetworkViewModel(INetwork network)
		{
			Id = network.Address;
			Name = network.Name;
			// Discard any nodes which aren't node-style addresses.
			// The nodes also take care of device population for the UI.
			Nodes = network.Nodes.Where(n => Nfn.IsNode(n.Address)).Select(n => new SmokeControlNodeConfigurationViewModel(n, this)).OrderBy(n => n.Address).ToObservableCollection();
		}

		public int Id { get; }

		public string Name { get; }

		// Node must be mutable further on but now we can expect always to have the collection of nodes be mutable.
		public IList<SmokeControlNodeConfigurationViewModel> Nodes { get; } = new ObservableCollection<SmokeControlNodeConfigurationViewModel>();
	}

	#endregion



	#region SmokeControlNodeConfigurationViewModel

	///<remarks>Used by OptionsWindow.</remarks>
	internal sealed class SmokeControlNodeConfigurationViewModel
	{
		public SmokeControlNodeConfigurationViewModel(INode node, SmokeControlConfigurationNetworkViewModel network)
		{
			Address = node.Address;
			// The name is built by AppendIfNotEmpty from the address, the description and the
			// format " - {0}".
			Name = node.Address.AppendIfNotEmpty(node.Description, " - {0}");
			Network = network;
			// Only logic zones, zones and modules are kept, ordered by address string.
			Devices = node.Devices.Where(d => IsLogicZoneOrModule(d.Address)).Select(d => new SmokeControlDeviceConfigurationViewModel(d, this)).OrderBy(d => d.Address).ToObservableCollection();
		}

		/// <summary>
		/// Placeholder for a stored address that is not in the loaded data; its name is the bare
		/// address and its Devices list starts empty.
		/// </summary>
		public SmokeControlNodeConfigurationViewModel(string address, SmokeControlConfigurationNetworkViewModel network)
		{
			Address = address;
			Name = address;
			Network = network;
		}

		public string Address { get; }

		public string Name { get; }

		public SmokeControlConfigurationNetworkViewModel Network { get; }

		// Device must be mutable further on but now we can expect always to have the collection of nodes be mutable.
		public IList<SmokeControlDeviceConfigurationViewModel> Devices { get; } = new ObservableCollection<SmokeControlDeviceConfigurationViewModel>();

		/// <summary>
		/// True for an address that Nfn classes as a logic zone, a zone or a module.
		/// </summary>
		bool IsLogicZoneOrModule(string address) => Nfn.IsLogicZone(address) || Nfn.IsZone(address) || Nfn.IsModule(address);
	}

	#endregion



	#region SmokeControlDeviceConfigurationViewModel

	///<remarks>Used by OptionsWindow.</remarks>
	internal sealed class SmokeControlDeviceConfigurationViewModel
	{
		public SmokeControlDeviceConfigurationViewModel(IDevice device, SmokeControlNodeConfigurationViewModel node)
		{
			Address = device.Address;
			Name = device.Address.AppendIfNotEmpty(device.Description, " - {0}");
			Node = node;
		}

		/// <summary>
		/// Placeholder device for a stored address not in the loaded node; its name is the bare
		/// address.
		/// </summary>
		public SmokeControlDeviceConfigurationViewModel(string address, SmokeControlNodeConfigurationViewModel node)
		{
			Address = address;
			Name = address;
			Node = node;
		}

		public string Address { get; }

		public string Name { get; }

		public SmokeControlNodeConfigurationViewModel Node { get; }
	}

	#endregion



    #region DeviceLocator

	///<remarks>Used by OptionsWindow.</remarks>
	internal static class DeviceLocator
	{
		/// <summary>
		/// Each subscription loads the root tree, then walks subtrees for every location pushed by
		/// locationObservable. With exactMatch, a location whose IsMatch is false cancels the
		/// search. Errors from either source end the stream with OnCompleted, not OnError.
		/// </summary>
		public static IObservable<DeviceLocation> Find(NfnPropertiesService service, IDevice device, bool exactMatch, IObservable<NfnTreeItemLocation> locationObservable)
		{
			// The cancellation source is made once per Find call, outside Create, so every
			// subscription to the returned observable shares it.
			var cancellation = new System.Threading.CancellationTokenSource();

			return System.Reactive.Linq.Observable.Create<DeviceLocation>(observer =>
			{
				service.GetRoot().Subscribe(rootTreeItems =>
				{
					if (IsCancelled(cancellation, observer)) return;

					locationObservable.Subscribe(
						location =>
						{
							if (exactMatch && !location.IsMatch) cancellation.Cancel();
							if (IsCancelled(cancellation, observer)) return;

							GetNextSubTree(service, observer, cancellation, location.TreeItemId, exactMatch, location.SubTreeIds.ToList(), rootTreeItems);
						},
						error => Complete(observer, cancellation));
				},
				error => Complete(observer, cancellation));

				// Disposing the subscription cancels the search. The catch covers Cancel throwing
				// ObjectDisposedException when Complete has already disposed the source.
				return () =>
				{
					try
					{
						cancellation.Cancel();
					}
					catch { }
				};
			});
		}

		/// <summary>
		/// Loads the first pending subtree and recurses with its items appended and the rest of the
		/// ids. With ids [a, b], it loads a and recurses with [b], then loads b and recurses with
		/// []. The empty case emits root plus a plus b, with no failed subtree, and completes.
		/// </summary>
		static void GetNextSubTree(NfnPropertiesService service,
								   IObserver<DeviceLocation> observer,
								   System.Threading.CancellationTokenSource cancellation,
								   string treeItemId,
								   bool isExactMatch,
								   IReadOnlyCollection<string> subTreeIds,
								   IEnumerable<NfnTreeItem> treeItems)
        {
            if (IsCancelled(cancellation, observer)) return;

            // An empty list means all subtrees loaded, and the else branch emits the full result.
            if (subTreeIds.Count > 0)
            {
                service.GetSubTreeItems(subTreeIds.First()).Subscribe(subTreeItems =>
                {
                    GetNextSubTree(service, observer, cancellation, treeItemId, isExactMatch, subTreeIds.Skip(1).ToList(), treeItems.Concat(subTreeItems));
                },
                error =>
                {
                    // On a load failure with exact match, the search cancels and completes with no
                    // result. Otherwise the items gathered so far are emitted with the failing id.
                    // For example, if b fails, root plus a is emitted with FailedSubTreeId b.
                    if (isExactMatch) cancellation.Cancel();
                    if (IsCancelled(cancellation, observer)) return;

                    observer.OnNext(new DeviceLocation(treeItems.ToList(), treeItemId, subTreeIds.First()));
                    Complete(observer, cancellation);
                });
            }
            else
            {
                observer.OnNext(new DeviceLocation(treeItems.ToList(), treeItemId, null));
                Complete(observer, cancellation);
            }
        }

		/// <summary>
		/// Completes the observer as a side effect when cancelled, so callers only need to return.
		/// </summary>
		static bool IsCancelled(System.Threading.CancellationTokenSource cancellation, IObserver<DeviceLocation> observer)
		{
			bool isCancelled = cancellation.IsCancellationRequested;
			if (isCancelled) Complete(observer, cancellation);
			return isCancelled;
		}

		/// <summary>
		/// OnCompleted runs before Dispose, and after this the source must not be used again except
		/// inside the guarded Cancel.
		/// </summary>
		static void Complete(IObserver<DeviceLocation> observer, System.Threading.CancellationTokenSource cancellation)
		{
			observer.OnCompleted();
			cancellation.Dispose();
		}
	}

	#endregion



	#region DeviceLocation

	///<remarks>Used by OptionsWindow.</remarks>
	internal sealed class DeviceLocation
	{
		/// <summary>
		/// subTreeId is null when every subtree loaded; otherwise it names the subtree whose load
		/// failed.
		/// </summary>
		public DeviceLocation(IReadOnlyCollection<NfnTreeItem> treeItems, string treeItemId, string subTreeId)
		{
			TreeItems = treeItems;
			TreeItemId = treeItemId;
			// The failing id is kept as FailedSubTreeId, and TreeItems then holds only the items
			// loaded before it.
			FailedSubTreeId = subTreeId;
		}

		///<remarks>The list is sorted from the root down to the tree item containing the searched device.</remarks>
		public IReadOnlyCollection<NfnTreeItem> TreeItems { get; }

		public string TreeItemId { get; }

		public string FailedSubTreeId { get; }
	}

	#endregion
}
