/*
 * Drives an explorer tree for one device connection. Load starts the transport, subscribes to its
 * tree, property and error events and asks for the root. Close clears all state, stops the
 * transport and unsubscribes. Tree replies build IxdaRenObjectViewModel nodes, which are indexed
 * by id in ObjectMap and placed either in the root Objects list or in their parent's Children.
 * Selecting a node expands its ancestors and requests its property page, whose packets fill the
 * node's Properties. A context selection also rebuilds the commands that can be run against that
 * node.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

using Prism.Mvvm;

using Matrix.Common;

namespace Matrix.Workstation.IxdaRen
{
    internal sealed class IxdaRenExplorerPaneViewModel : BindableBase
    {
        public IxdaRenExplorerPaneViewModel(IDialogService dialogService, IxdaRenTransport transport, IxdaRenExplorerViewPermission viewPermission)
        {
            DialogService = dialogService;
            Transport = transport;
            ViewPermission = viewPermission;
            LoadCommand = new DelegateCommand(Load);
            CloseCommand = new DelegateCommand(Close);
            ChangeContextObjectCommand = new DelegateCommand<IxdaRenObjectViewModel>(ChangeContextObject);
            ChangeCurrentObjectCommand = new DelegateCommand<IxdaRenObjectViewModel>(ChangeCurrentObject);
            CommandExecutionCommand = new DelegateCommand<IxdaRenCommandViewModel>(CommandExecution);
            Objects = new ObservableCollection<IIxdaRenObjectViewModel>();
            ContextCommands = new ObservableCollection<IxdaRenCommandViewModel>();
            ObjectMap = new Dictionary<string, IIxdaRenObjectViewModel>(StringComparer.Ordinal);
        }

        private IDialogService DialogService { get; }
        private IxdaRenTransport Transport { get; }
        /// <summary>
        /// Indexes every node in the tree by device id, compared ordinally. It must stay in step
        /// with Objects and with each node's Children, which RemoveObject and OnTreeUpdate update
        /// together.
        /// </summary>
        private Dictionary<string, IIxdaRenObjectViewModel> ObjectMap { get; }

        public IxdaRenExplorerViewPermission ViewPermission { get; }
        public ICommand LoadCommand { get; }
        public ICommand CloseCommand { get; }
        public DelegateCommand<IxdaRenObjectViewModel> ChangeCurrentObjectCommand { get; }
        public DelegateCommand<IxdaRenObjectViewModel> ChangeContextObjectCommand { get; }
        public DelegateCommand<IxdaRenCommandViewModel> CommandExecutionCommand { get; }
        public ObservableCollection<IIxdaRenObjectViewModel> Objects { get; }
        public ObservableCollection<IxdaRenCommandViewModel> ContextCommands { get; }

        public bool IsRequesting
        {
            get { return _isRequesting; }
            set { SetProperty(ref _isRequesting, value); }
        }

        public IxdaRenObjectViewModel CurrentObject
        {
            get { return _currentObject; }
            set { SetProperty(ref _currentObject, value); }
        }

        /// <summary>
        /// Paired with Close, which reverses each step taken here.
        /// </summary>
        private void Load()
        {
            Transport.Start();
            Transport.ErrorReceived += OnErrorReceived;
            Transport.PropertyUpdate += OnPropertyUpdate;
            Transport.TreeUpdate += OnTreeUpdate;
            Transport.RequestTreeRoot();
        }

        private void Close()
        {
            Objects.Clear();
            ContextCommands.Clear();
            ObjectMap.Clear();
            Transport.Stop();
            Transport.ErrorReceived -= OnErrorReceived;
            Transport.PropertyUpdate -= OnPropertyUpdate;
            Transport.TreeUpdate -= OnTreeUpdate;
        }

        /// <summary>
        /// Removes a node from the map and from the collection that holds it: its parent's
        /// Children, or Objects for a root. Its descendants are then removed recursively.
        /// </summary>
        private void RemoveObject(IIxdaRenObjectViewModel item)
        {
            ObjectMap.Remove(item.Id);
            (item.Parent?.Children ?? Objects).Remove(item);
            // A node that is not loaded holds only the loading placeholder, whose Parent is null.
            // Recursing into it would try to remove it from Objects, leave Children unchanged and
            // never end the loop. Removing a real child does shrink Children, because that child's
            // Parent is this node.
            if (item.IsLoaded)
            {
                while (item.Children.Count > 0)
                {
                    RemoveObject(item.Children[0]);
                }
            }
        }

        private void CommandExecution(IxdaRenCommandViewModel command)
        {
            // A command flagged for confirmation asks the user first, and declining the prompt
            // sends nothing.
            if (command.HasConfirmation)
            {
                var message = "Are you sure you want to execute the %1 command?".Translate(10605, command.Name);
                if (!DialogService.OpenPrompt(message, "Explorer".Translate(3348)))
                {
                    return;
                }
            }

            Transport.RequestCommandExecution(command.DeviceId, command.CommandType);
        }

        private void ChangeCurrentObject(IxdaRenObjectViewModel newSelection)
        {
            // A null selection only clears the highlight on the current node; CurrentObject itself
            // stays set.
            if (newSelection == null)
            {
                if (CurrentObject != null)
                {
                    CurrentObject.IsSelected = false;
                }
                return;
            }

            // Reselecting the same node sends no new property request.
            if (CurrentObject == newSelection)
            {
                return;
            }

            CurrentObject = newSelection;
            CurrentObject.IsSelected = true;
            // Expanding every ancestor makes the node visible. An ancestor that is not yet loaded
            // requests its own subtree through its IsExpanded setter.
            for (var parent = newSelection.Parent; parent != null; parent = parent.Parent)
            {
                parent.IsExpanded = true;
            }

            Transport.RequestPropertyPage(newSelection.Id);
        }

        private void ChangeContextObject(IxdaRenObjectViewModel obj)
        {
            if (obj == null)
            {
                return;
            }
            ChangeCurrentObject(obj);
            // The command list is rebuilt for the newly chosen node, and each entry carries obj.Id
            // so that execution targets that device.
            ContextCommands.Clear();
            foreach (var command in Transport.GetCommands(obj.Id))
            {
                ContextCommands.Add(new IxdaRenCommandViewModel(command, obj.Id, CommandExecution));
            }
        }

        private void OnTreeUpdate(object sender, IxdaRenTreeEventArgs e)
        {
            // The node whose subtree was requested is marked loaded. This drops its placeholder
            // even when the reply carries no items.
            var parentObject = ObjectMap.GetValueOrDefault(e.Request.DeviceId);
            if (parentObject != null)
            {
                parentObject.IsLoaded = true;
            }

            foreach (var treeItem in e.TreeItems)
            {
                var existingItem = ObjectMap.GetValueOrDefault(treeItem.DeviceId);
                var parent = ObjectMap.GetValueOrDefault(treeItem.Parent);

                // An item already in the tree is replaced. The old node and its loaded descendants
                // are removed first, so the Add below never meets a duplicate key.
                if (existingItem != null)
                {
                    RemoveObject(existingItem);
                }

                // The new node starts unloaded. If it reports a subtree, it gets a placeholder
                // child until its own subtree arrives.
                var model = new IxdaRenObjectViewModel(treeItem, parent, Transport);

                // Items without a parent become roots. Child items whose parent is not in the map
                // are dropped.
                if (!treeItem.HasParent)
                {
                    ObjectMap.Add(model.Id, model);
                    Objects.Add(model);
                }
                else if (parent != null)
                {
                    // Marking the parent loaded first removes its placeholder at index 0, so real
                    // children are never placed behind it.
                    parent.IsLoaded = true;
                    ObjectMap.Add(model.Id, model);
                    parent.Children.Add(model);
                }
            }
        }

        private void OnPropertyUpdate(object sender, IxdaRenPropertyPageEventArgs e)
        {
            // Pages for devices that are not in the tree are ignored.
            var o = ObjectMap.GetValueOrDefault(e.PropertyPage.DeviceId);
            if (o == null)
            {
                return;
            }

            // A property page can arrive in several packets. Packet 1 clears the previous list and
            // later packets append to it, so packets 1, 2 and 3 build up one list.
            if (e.Request.PacketNumber == 1)
            {
                o.Properties.Clear();
            }

            foreach (var property in e.PropertyPage.ToList())
            {
                o.Properties.Add(new IxdaRenPropertyViewModel(property));
            }
        }

        private void OnErrorReceived(object sender, IxdaRenErrorEventArgs e)
        {
            // A failed tree request still marks its node loaded, which removes the placeholder so
            // the node does not stay in a loading state. The error is then shown for every request
            // type.
            if (e.Request.RequestType == IxdaRenRequestType.Tree)
            {
                var tree = ObjectMap.GetValueOrDefault(e.Request.DeviceId);
                if (tree != null)
                {
                    tree.IsLoaded = true;
                }
            }
            DialogService.OpenMessage(e.Error, "Explorer".Translate(3348));
        }

        private IxdaRenObjectViewModel _currentObject;
        private bool _isRequesting;
    }
}
