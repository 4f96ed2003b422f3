/*
 * Edits one macro option as a chain of four dependent choices: network, then node, then device,
 * then action. Each choice's change handler reloads the choices below it from the database and
 * raises property changes, both its own and the owner's. The chain stops at the first empty level:
 * with no networks, Node, Device and Action stay null, which is why the HasValid checks test for
 * null. In DisableOnly mode every device is listed and an action is required. In the other modes,
 * devices are filtered to the types whose actions cover the owner's multi-function action name,
 * and the action is optional.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Matrix.Common;

namespace Matrix.ConfigurationTool.ViewModels
{
  internal sealed class MacroOptionViewModel : ValidationBindableBase
  {
    /// <summary>
    /// Selects the network, node, device and action matching the model. With no model, it starts at
    /// network 0 and action 0 and builds each lower level only when the level above has values.
    /// </summary>
    public MacroOptionViewModel(MacroDatabase database, MacroViewModel owner, DbMacroOption? model = null)
      : this(database, owner, model == null)
    {
      var networks = Database.GetNetworks().Select(network => new MacroNetworkViewModel(network.NetworkNum, network.Description)).ToList();
      Network = new SingleSelectionViewModel<MacroNetworkViewModel>(networks.FirstOrDefault(network => network.NetworkNum == (model?.NetworkNum ?? 0)), networks, OnNetworkChanged);
      if (Network.Values.Count > 0)
      {
        var nodes = GetNodes();
        Node = new SingleSelectionViewModel<MacroNodeViewModel>(nodes.FirstOrDefault(node => node.NetworkNum == Network.Value.NetworkNum && node.NodeAddress == model?.NodeAddress), nodes, OnNodeChanged);
        if (Node.Values.Count > 0)
        {
          var devices = GetDevices();
          Device = new SingleSelectionViewModel<MacroPointViewModel>(devices.FirstOrDefault(device => device.NetworkNum == Network.Value.NetworkNum && device.NodeAddress == Node.Value.NodeAddress && device.PointAddress == model?.PointAddress), devices, OnDeviceChanged);
          var actions = GetActions();
          Action = new SingleSelectionViewModel<MacroActionViewModel>(actions.FirstOrDefault(action => action.Value == (model?.MacroAction ?? 0)), actions, OnActionChanged);
          // If the model's action is missing from the list, the selection is reset. With no model
          // the value checked is 1, not 0.
          if (actions.FirstOrDefault(action => action.Value == (model?.MacroAction ?? (IsNew ? 1 : 0))) == null)
          {
            Action.ResetValue();
          }
        }
      }
    }

    /// <summary>
    /// Copies the current selections and value lists into a new instance with a new owner. It is
    /// marked as new, and its change handlers are bound to the copy.
    /// </summary>
    public MacroOptionViewModel(MacroOptionViewModel clone, MacroViewModel owner)
      : this(clone.Database, owner, true)
    {
      Network = new SingleSelectionViewModel<MacroNetworkViewModel>(clone.Network.Value, clone.Network.Values.ToList(), OnNetworkChanged);
      Node = new SingleSelectionViewModel<MacroNodeViewModel>(clone.Node.Value, clone.Node.Values.ToList(), OnNodeChanged);
      Device = new SingleSelectionViewModel<MacroPointViewModel>(clone.Device.Value, clone.Device.Values.ToList(), OnDeviceChanged);
      Action = new SingleSelectionViewModel<MacroActionViewModel>(clone.Action.Value, clone.Action.Values.ToList(), OnActionChanged);
    }

    /// <summary>
    /// Sets only the shared state; the public constructors build the selection chain.
    /// </summary>
    private MacroOptionViewModel(MacroDatabase database, MacroViewModel owner, bool isNew)
    {
      Database = database;
      Owner = owner;
      IsNew = isNew;
    }

    private MacroDatabase Database { get; }
    internal MacroViewModel Owner { get; }

    public bool HasValidNetworks => Network != null && Network.Values.Any();

    public bool HasValidNodes => Node != null && Node.Values.Any();

    public bool HasValidPoints => Device != null && Device.Values.Any();

    /// <summary>
    /// Also true when a device list exists but no action does, so an empty action list alone does
    /// not count as invalid.
    /// </summary>
    public bool HasValidActions => Action != null && (Action.Values.Any() || Device.Values.Any());

    public SingleSelectionViewModel<MacroNetworkViewModel> Network {get;}

    public SingleSelectionViewModel<MacroNodeViewModel> Node {get;}

    public SingleSelectionViewModel<MacroPointViewModel> Device {get;}

    public SingleSelectionViewModel<MacroActionViewModel> Action {get;}

    private void OnNetworkChanged()
    {
      // With no networks there is no Network.Value to load nodes for.
      if (Network.Values.Count > 0)
      {
        Node.Values = GetNodes();
        OnPropertyChanged(new PropertyChangedEventArgs(nameof(HasValidNodes)));
        OnChange();
      }
    }

    private void OnNodeChanged()
    {
      Device.Values = GetDevices();
      OnPropertyChanged(new PropertyChangedEventArgs(nameof(HasValidPoints)));
      Owner.RaisePropertyChanged();
      OnChange();
    }

    private void OnDeviceChanged()
    {
      var values = GetActions();
      // Keeps the earlier action if the new device's list has one with the same value; otherwise
      // the selection becomes null.
      Action.SetValues(values, values.FirstOrDefault(value => value.Value == Action.Value?.Value));
      OnPropertyChanged(new PropertyChangedEventArgs(nameof(HasValidActions)));
      Owner.RaisePropertyChanged();
      OnChange();
    }

    private void OnActionChanged()
    {
      OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsInvalid)));
      Owner.RaisePropertyChanged();
      OnChange();
    }

    private IReadOnlyCollection<MacroNodeViewModel> GetNodes()
    {
      return Database.GetNodes(Network.Value.NetworkNum).Select(node => new MacroNodeViewModel(node.NetworkNum, node.Address, node.Description, node.NodeType)).ToList();
    }

    private IReadOnlyCollection<MacroPointViewModel> GetDevices()
    {
      // DisableOnly lists every device on the node; the other modes keep only device types that
      // pass CanExecuteCommand.
      if (Owner.MultiFunctionAction.Value.Value == DbMacroMultiFunctionActionEnum.DisableOnly)
      {
        return Database.GetDevices(Network.Value.NetworkNum, Node.Value.NodeAddress).Select(device => new MacroPointViewModel(device.NetworkNum, device.NodeAddress, device.Address, device.Description, device.DeviceType)).ToList();

      }
      var validActions = Database.GetDevices(Network.Value.NetworkNum, Node.Value.NodeAddress).Select(x => x.DeviceType).Distinct().Where(x => CanExecuteCommand(Owner.MultiFunctionAction.Value.Name, x)).ToArray();
      return Database.GetDevices(Network.Value.NetworkNum, Node.Value.NodeAddress).Where(device => device.DeviceType.In(validActions)).Select(device => new MacroPointViewModel(device.NetworkNum, device.NodeAddress, device.Address, device.Description, device.DeviceType)).ToList();
    }

    private IReadOnlyCollection<MacroActionViewModel> GetActions()
    {
      // With no device selected, actions are looked up for device type 0.
      return Database.GetDeviceActions(Node.Value.NodeTypeId, Device.Value?.DeviceTypeId ?? 0).Select(action => new MacroActionViewModel(action.CommandId, action.Name)).ToList();
    }

    /// <summary>
    /// Only DisableOnly needs an action, so in the other modes an empty action is valid.
    /// </summary>
    public bool IsInvalid => Owner.MultiFunctionAction.Value.Value == DbMacroMultiFunctionActionEnum.DisableOnly && Action.Value == null;

    /// <summary>
    /// Splits the command name on '/' and requires each part, upper-cased, to appear inside some
    /// upper-cased action name. For example, "Enable/Disable" passes against "ENABLE POINT" and
    /// "DISABLE POINT". A name with no parts passes.
    /// </summary>
    public bool CanExecuteCommand(string commandName, int deviceTypeId)
    {
      var validActions = Database.GetDeviceActions(Node.Value.NodeTypeId, deviceTypeId).Select(action => action.Name.ToUpperInvariant()).ToList();
      return commandName.Split(new [] { '/' }, StringSplitOptions.RemoveEmptyEntries).All(act => validActions.Exists(va => va.Contains(act.ToUpperInvariant())));
    }

    public MacroOptionViewModel Clone(MacroViewModel newOwner)
    {
      return new MacroOptionViewModel(this, newOwner);
    }

    public override string ValidationError
    {
      get
      {
        // && binds tighter than ||, so a missing action is an error only in DisableOnly; network,
        // node and device are always required.
        if (Network.Value == null || Node.Value == null || Device.Value == null || Action.Value == null && Owner.MultiFunctionAction.Value.Value == DbMacroMultiFunctionActionEnum.DisableOnly)
        {
          return "Please select items for all fields.".Translate();
        }
        return null;
      }
    }

    /// <summary>
    /// Same precedence: an action change counts as dirty only in DisableOnly.
    /// </summary>
    public override bool IsDirty => Network.IsDirty || Node.IsDirty || Device.IsDirty || Action.IsDirty && Owner.MultiFunctionAction.Value.Value == DbMacroMultiFunctionActionEnum.DisableOnly;
  }

  internal sealed class MacroNetworkViewModel
  {
    public MacroNetworkViewModel(int networkNum, string name)
    {
      NetworkNum = networkNum;
      Name = name;
    }

    public int NetworkNum { get; }

    public string Name { get; }
  }

  internal sealed class MacroNodeViewModel
  {
    public MacroNodeViewModel(int networkNum, string nodeAddress, string description, int nodeTypeId)
    {
      NetworkNum = networkNum;
      NodeAddress = nodeAddress;
      NodeTypeId = nodeTypeId;
      Description = description;
      // Name is built from the address and description through AppendIfNotEmpty with the " - {0}"
      // format.
      Name = NodeAddress.AppendIfNotEmpty(Description, " - {0}");
    }

    private string Description { get; }

    public int NetworkNum { get; }

    public int NodeTypeId { get; }

    public string Name { get; }

    public string NodeAddress { get; }
  }

  internal sealed class MacroPointViewModel
  {
    public MacroPointViewModel(int networkNum, string nodeAddress, string pointAddress, string description, int deviceTypeId)
    {
      NetworkNum = networkNum;
      NodeAddress = nodeAddress;
      PointAddress = pointAddress;
      DeviceTypeId = deviceTypeId;
      Description = description;
      Name = PointAddress.AppendIfNotEmpty(Description, " - {0}");
    }

    private string Description { get; }

    public int NetworkNum { get; }

    public int DeviceTypeId { get; }

    public string Name { get; }

    public string NodeAddress { get; }

    public string PointAddress { get; }
  }

  internal sealed class MacroActionViewModel : NamedValueViewModel
  {
    public MacroActionViewModel(int value, string name)
      : base(value, name) { }
  }
}
