/*
 * Holds the view models for editing a monitoring profile: a sortable selectable list, validation
 * and value-tracking base classes, and a two-level tree of networks with nodes and status classes
 * with statuses, each item carrying an in-profile flag. MonitoringProfileViewModel builds both
 * trees from MonitoringProfileDatabase and, for an existing profile, sets each leaf's flag from
 * the stored assignments. Leaf flags roll up into a tri-state flag on their parent, and setting a
 * parent's flag pushes the value down to its leaves. Save writes the name, then turns every
 * unchecked leaf into an exclusion row and, for an existing profile, deletes the exclusions of
 * checked leaves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using Matrix.Common.Db;
using System.Collections.ObjectModel;
using System.Windows.Media;
using Matrix.Common;
using Prism.Mvvm;

namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    /// Observable collection that is also the source of its own ListCollectionView, so the view's
    /// sort, current item and display positions follow changes to the list.
    /// </summary>
    internal sealed class SelectorListViewModel<T> : ObservableCollection<T> where T : class
    {
        private readonly ListCollectionView _collectionView;

        public SelectorListViewModel(IComparer comparer = null)
        {
            _collectionView = new ListCollectionView(this);
            // A null comparer leaves the view unsorted, and items then appear in insertion order.
            _collectionView.CustomSort = comparer;
            _collectionView.Refresh();
            // Handlers are attached after the first Refresh, so that initial refresh does not
            // raise the forwarded events.
            _collectionView.CurrentChanging += OnCurrentChanging;
            _collectionView.CurrentChanged += OnCurrentChanged;
        }

        public event EventHandler<CancelEventArgs> CurrentChanging;

        public event EventHandler CurrentChanged;

        /// <summary>
        /// Bind to View rather than to the collection so that sorting and current-item tracking
        /// apply.
        /// </summary>
        public ICollectionView View => _collectionView;

        public T Current
        {
            get => View.CurrentItem as T;
            // Moving to an item not in the view leaves no current item, so the getter then returns
            // null.
            set => _collectionView.MoveCurrentTo(value);
        }

        /// <summary>
        /// Positions are taken from the sorted view, so they can differ from the collection index
        /// once a comparer is set.
        /// </summary>
        public int DisplayIndexOf(T item)
        {
            return _collectionView.IndexOf(item);
        }

        public T GetValueAtDisplayIndex(int index)
        {
            return _collectionView.GetItemAt(index) as T;
        }

        /// <summary>
        /// Picks the first item in insertion order, not in sorted order, as current; the later
        /// Refresh then re-sorts.
        /// </summary>
        public void Initialize(IEnumerable<T> items)
        {
            this.AddRange(items);
            Current = this.FirstOrDefault();
            _collectionView.Refresh();
        }

        /// <summary>
        /// Lets subscribers veto a change of the current item, but only when the view allows
        /// cancelling and the outgoing item is still in the list; a removed current item cannot
        /// block the move.
        /// </summary>
        private void OnCurrentChanging(object sender, CurrentChangingEventArgs e)
        {
            if (!e.IsCancelable || Current == null || !Contains(Current))
            {
                return;
            }

            var args = new CancelEventArgs();
            CurrentChanging?.Invoke(this, args);
            // Copies the subscribers' answer back, so setting Cancel in a handler keeps the old
            // current item.
            e.Cancel = args.Cancel;
        }

        private void OnCurrentChanged(object sender, EventArgs e)
        {
            CurrentChanged?.Invoke(this, EventArgs.Empty);
            // Re-sorting after each selection change keeps a custom-sorted view in order even if
            // the selected item's sort key was edited while it was current.
            if (_collectionView.CustomSort != null)
            {
                _collectionView.Refresh();
            }
        }

        /// <summary>
        /// Call this after editing items in place, since a sorted view does not re-sort on property
        /// changes alone.
        /// </summary>
        public void Sort()
        {
            _collectionView.Refresh();
        }
    }

    /// <summary>
    /// Base for editable records that report a validation message and a dirty state; IsValid is
    /// derived from ValidationError being null.
    /// </summary>
    internal abstract class ValidationBindableBase : BindableBase
    {
        private bool _isNew;

        public abstract string ValidationError { get; }

        public abstract bool IsDirty { get; }

        public bool IsNew
        {
            get => _isNew;
            set
            {
                // ReSharper disable once ExplicitCallerInfoArgument
                if (SetProperty(ref _isNew, value))
                {
                    // Changing IsNew can change IsDirty in subclasses, so bindings on IsDirty are
                    // refreshed as well.
                    OnPropertyChanged(nameof(IsDirty));
                }
            }
        }

        public bool IsValid => ValidationError == null;

        /// <summary>
        /// Subclasses call this after any edit so that all three derived properties are re-read by
        /// bindings.
        /// </summary>
        protected void OnChange()
        {
            OnPropertyChanged(nameof(IsDirty));
            OnPropertyChanged(nameof(ValidationError));
            OnPropertyChanged(nameof(IsValid));
        }
    }

    /// <summary>
    /// Wraps one editable value together with a committed copy, so edits can be committed or rolled
    /// back.
    /// </summary>
    internal abstract class ValueViewModel<T> : BindableBase
    {
        private T _value;
        /// <summary>
        /// Optional callback fired on every real change, used by the owning record to re-raise its
        /// own validation state.
        /// </summary>
        private readonly Action _valueChanged;
        private bool _isReadOnly;

        /// <summary>
        /// The starting value also counts as committed, so a fresh instance has nothing to revert.
        /// </summary>
        protected ValueViewModel(T value, Action valueChanged = null)
        {
            _value = value;
            CommittedValue = value;
            _valueChanged = valueChanged;
        }

        protected T CommittedValue { get; set; }

        public T Value
        {
            get => _value;
            set
            {
                // Nothing below runs when the new value equals the old one, so neither the
                // callback nor the hook fires for no-op assignments.
                if (SetProperty(ref _value, value))
                {
                    OnPropertyChanged(nameof(IsValid));
                    OnPropertyChanged(nameof(IsDirty));
                    _valueChanged?.Invoke();
                    OnValueChangedInternal();
                }
            }
        }
        /// <summary>
        /// Hook for subclasses; it runs after the owner's callback has been invoked.
        /// </summary>
        protected virtual void OnValueChangedInternal()
        {

        }
        public virtual bool IsValid => true;

        public abstract bool IsDirty { get; }

        public bool IsReadOnly
        {
            get => _isReadOnly;
            set => SetProperty(ref _isReadOnly, value);
        }

        public virtual void Commit()
        {
            CommittedValue = Value;
        }

        /// <summary>
        /// Goes through the Value setter, so reverting raises the usual notifications and callback
        /// when the value actually differs.
        /// </summary>
        public void Revert()
        {
            Value = CommittedValue;
        }

        public override string ToString()
        {
            return Value?.ToString() ?? string.Empty;
        }
    }

    /// <summary>
    /// Parent of a group of statuses whose in-profile flag summarises its children and can be set
    /// to check or uncheck them all at once.
    /// </summary>
    internal sealed class MonitoringProfileStatusClassViewModel : BindableBase
    {
        /// <summary>
        /// The nullable flag stands for a mixed or undetermined state; it starts false until
        /// statuses are assigned.
        /// </summary>
        private bool? _isInProfile = false;
        private IEnumerable<MonitoringProfileStatusViewModel> _statuses = Enumerable.Empty<MonitoringProfileStatusViewModel>();

        public MonitoringProfileStatusClassViewModel(DbMonitoringProfileStatusClass model)
            : this(model.StatusClassNum, model.Description, model.Color.ToColor())
        {
            // Children are ordered by name and given this instance as parent, so their own flag
            // changes update this summary.
            Statuses = model.Statuses
                .OrderBy(status => status.Name)
                .Select(status => new MonitoringProfileStatusViewModel(status, this))
                .ToObservableCollection();
        }

        public MonitoringProfileStatusClassViewModel(int id, string name, Color color)
        {
            Id = id;
            Name = name;
            Color = color;
        }

        public int Id { get; }

        public string Name { get; }

        public Color Color { get; }

        /// <summary>
        /// The private setter recomputes the summary, so assigning children is enough to bring
        /// IsInProfile up to date.
        /// </summary>
        public IEnumerable<MonitoringProfileStatusViewModel> Statuses
        {
            get => _statuses;
            private set
            {
                _statuses = value;
                UpdateIsInProfile();
            }
        }

        public bool? IsInProfile
        {
            get => _isInProfile;
            set
            {
                // A null value, such as one produced by the UI for a mixed state, is stored but
                // not pushed to the children.
                if (SetProperty(ref _isInProfile, value) && value != null)
                {
                    // Children are updated through SetIsInProfile, which skips their public
                    // setter, so the parent is not recomputed once per child while it pushes the
                    // value down.
                    Statuses
                        .Where(node => node.IsInProfile != value.Value)
                        .ForEach(node => node.SetIsInProfile(value.Value));
                }
            }
        }

        internal void UpdateIsInProfile()
        {
            // Writes the field directly rather than through the setter, so the recomputed summary
            // does not flow back down to the children.
            _isInProfile = Statuses.Select(n => n.IsInProfile).ToTriState();
            OnPropertyChanged(nameof(IsInProfile));
        }

        /// <summary>
        /// Builds the parent first so that each cloned status can point to the new parent rather
        /// than the original one.
        /// </summary>
        public MonitoringProfileStatusClassViewModel Clone()
        {
            var networkClone = new MonitoringProfileStatusClassViewModel(Id, Name, Color);
            networkClone.Statuses = Statuses
                .Select(node => node.Clone(networkClone))
                .ToObservableCollection();
            return networkClone;
        }
    }

    /// <summary>
    /// Same roll-up scheme as the status class, applied to a network and its nodes, with nodes
    /// ordered by address.
    /// </summary>
    internal sealed class MonitoringProfileNetworkViewModel : BindableBase
    {
        private bool? _isInProfile = false;
        private IEnumerable<MonitoringProfileNodeViewModel> _nodes = Enumerable.Empty<MonitoringProfileNodeViewModel>();

        public MonitoringProfileNetworkViewModel(DbMonitoringProfileNetwork model)
            : this(model.NetworkNum, model.Description)
        {
            Nodes = model.Nodes
                .OrderBy(node => node.NodeAddress)
                .Select(node => new MonitoringProfileNodeViewModel(node, this))
                .ToObservableCollection();
        }

        public MonitoringProfileNetworkViewModel(int id, string name)
        {
            Id = id;
            Name = name;
        }

        public int Id { get; }

        public string Name { get; }

        public IEnumerable<MonitoringProfileNodeViewModel> Nodes
        {
            get => _nodes;
            private set
            {
                _nodes = value;
                UpdateIsInProfile();
            }
        }

        public bool? IsInProfile
        {
            get => _isInProfile;
            set
            {
                if (SetProperty(ref _isInProfile, value) && value != null)
                {
                    Nodes
                        .Where(node => node.IsInProfile != value.Value)
                        .ForEach(node => node.SetIsInProfile(value.Value));
                }
            }
        }

        internal void UpdateIsInProfile()
        {
            _isInProfile = Nodes.Select(n => n.IsInProfile).ToTriState();
            OnPropertyChanged(nameof(IsInProfile));
        }

        public MonitoringProfileNetworkViewModel Clone()
        {
            var networkClone = new MonitoringProfileNetworkViewModel(Id, Name);
            networkClone.Nodes = Nodes
                .Select(node => node.Clone(networkClone))
                .ToObservableCollection();
            return networkClone;
        }
    }

    /// <summary>
    /// Leaf of the status tree carrying the in-profile flag that Save turns into exclusion rows.
    /// </summary>
    internal sealed class MonitoringProfileStatusViewModel : BindableBase
    {
        private bool _isInProfile;

        public MonitoringProfileStatusViewModel(DbMonitoringProfileStatus model, MonitoringProfileStatusClassViewModel statusClass)
            : this(statusClass, model.Id, model.Name)
        {
        }

        /// <summary>
        /// Statuses loaded from the database default to included; a profile's stored assignments
        /// may later clear the flag.
        /// </summary>
        private MonitoringProfileStatusViewModel(
            MonitoringProfileStatusClassViewModel statusClass,
            int id,
            string name,
            bool isInProfile = true)
        {
            StatusClass = statusClass;
            Id = id;
            Name = name;
            _isInProfile = isInProfile;
        }

        public int Id { get; }

        public string Name { get; }

        public MonitoringProfileStatusClassViewModel StatusClass { get; }

        /// <summary>
        /// User edits go through this setter and make the parent class recompute its tri-state
        /// summary.
        /// </summary>
        public bool IsInProfile
        {
            get => _isInProfile;
            set
            {
                if (SetProperty(ref _isInProfile, value))
                {
                    StatusClass.UpdateIsInProfile();
                }
            }
        }

        /// <summary>
        /// Used only by the parent when pushing its own value down; it raises the change
        /// notification but does not call back into the parent.
        /// </summary>
        internal void SetIsInProfile(bool isInProfile)
        {
            _isInProfile = isInProfile;
            OnPropertyChanged(nameof(IsInProfile));
        }

        /// <summary>
        /// The copy keeps the current flag but points to the supplied parent, so changes to the
        /// copy affect only the copied tree.
        /// </summary>
        public MonitoringProfileStatusViewModel Clone(MonitoringProfileStatusClassViewModel statusClass)
        {
            return new MonitoringProfileStatusViewModel(statusClass, Id, Name, IsInProfile);
        }
    }

    /// <summary>
    /// Leaf of the network tree for one node address; Save uses its network Id and Address as the
    /// exclusion key.
    /// </summary>
    internal sealed class MonitoringProfileNodeViewModel : BindableBase
    {
        private bool _isInProfile;

        public MonitoringProfileNodeViewModel(DbMonitoringProfileNetworkNode model, MonitoringProfileNetworkViewModel network)
            : this(network, model.NodeAddress, model.Description, model.NodeType)
        {
        }

        private MonitoringProfileNodeViewModel(
            MonitoringProfileNetworkViewModel network,
            string address,
            string description,
            string type,
            bool isInProfile = true)
        {
            Address = address;
            Network = network;
            Description = description;
            Type = type;
            _isInProfile = isInProfile;
        }
        
        public string Name => Address.AppendIfNotEmpty(Description, " - {0}");

        public string Type { get; }

        public string Address { get; }

        public string Description { get; }

        public MonitoringProfileNetworkViewModel Network { get; }

        /// <summary>
        /// User edits go through this setter and make the owning network recompute its tri-state
        /// summary.
        /// </summary>
        public bool IsInProfile
        {
            get => _isInProfile;
            set
            {
                if (SetProperty(ref _isInProfile, value))
                {
                    Network.UpdateIsInProfile();
                }
            }
        }

        /// <summary>
        /// Parent-only path that updates the flag and notifies bindings without triggering the
        /// network's recomputation.
        /// </summary>
        internal void SetIsInProfile(bool isInProfile)
        {
            _isInProfile = isInProfile;
            OnPropertyChanged(nameof(IsInProfile));
        }

        public MonitoringProfileNodeViewModel Clone(MonitoringProfileNetworkViewModel network)
        {
            return new MonitoringProfileNodeViewModel(network, Address, Description, Type, IsInProfile);
        }
    }

    /// <summary>
    /// One monitoring profile being edited: its name, the network and status trees with their
    /// flags, and the logic that saves them.
    /// </summary>
    internal sealed class MonitoringProfileViewModel : ValidationBindableBase
    {
        private bool _isUsedForTestMonitoring;

        /// <summary>
        /// With no model the profile counts as new, has Id 0 and leaves every leaf at its default
        /// of included.
        /// </summary>
        public MonitoringProfileViewModel(MonitoringProfileDatabase database, DbMonitoringProfile? model = null)
            : this(database, model?.Description, model == null)
        {
            Id = model?.MonitoringProfileKey ?? 0;
            // The full list of networks and nodes comes from the database, whatever profile is
            // loaded, so the tree can show unchecked nodes too.
            Networks = Database.GetNetworksAndNodes()
                .Select(network => new MonitoringProfileNetworkViewModel(network))
                .ToList();

            if (model != null)
            {
                Networks
                    .SelectMany(network => network.Nodes)
                    .ForEach(node =>
                    {
                        // Each assignment goes through the node's public setter, so its network
                        // recomputes its summary after every node.
                        node.IsInProfile = Database.HasAssignment(Id, node.Network.Id, node.Address);
                    });
            }

            // Recomputes every network summary once more after the flags have been loaded.
            Networks.ForEach(network =>
            {
                network.UpdateIsInProfile();
            });

            StatusClasses = Database.GetStatusClasses()
                .Select(statusClass => new MonitoringProfileStatusClassViewModel(statusClass))
                .ToList();

            if (model != null)
            {
                StatusClasses
                    .SelectMany(statusClass => statusClass.Statuses)
                    .ForEach(status =>
                {
                    // Statuses use the two-argument HasAssignment overload, keyed by profile Id
                    // and status Id.
                    status.IsInProfile = Database.HasAssignment(Id, status.Id);
                });
            }

            StatusClasses.ForEach(statusClass =>
            {
                statusClass.UpdateIsInProfile();
            });
        }

        /// <summary>
        /// Creates a new, unsaved profile with the given name. The chained constructor's Name is
        /// replaced here by one built with the given name and the OnChange callback.
        /// </summary>
        public MonitoringProfileViewModel(MonitoringProfileDatabase database, string name)
        : this(database, default(DbMonitoringProfile?))
        {
            Name = new RequiredTextViewModel(name, OnChange);
        }

        /// <summary>
        /// Copies the source's trees with their current flags and does not query the database for
        /// them; the copy is new, keeps Id 0 until saved, and takes the given name.
        /// </summary>
        private MonitoringProfileViewModel(MonitoringProfileViewModel clone, string name)
            : this(clone.Database, name, true)
        {
            Networks = clone.Networks
                .Select(network => network.Clone())
                .ToList();

            StatusClasses = clone.StatusClasses
                .Select(statusClass => statusClass.Clone())
                .ToList();
        }

        /// <summary>
        /// Every public constructor ends up here first, so Database, IsNew and Name are set before
        /// the trees are built.
        /// </summary>
        private MonitoringProfileViewModel(MonitoringProfileDatabase database, string name, bool isNew)
        {
            Database = database;
            IsNew = isNew;
            Name = new RequiredTextViewModel(name, OnChange);
        }

        private MonitoringProfileDatabase Database { get; }

        public int Id { get; private set; }

        public RequiredTextViewModel Name { get; }

        public IEnumerable<MonitoringProfileNetworkViewModel> Networks { get; }

        public IEnumerable<MonitoringProfileStatusClassViewModel> StatusClasses { get; }

        /// <summary>
        /// True only for the profile whose key equals DbMonitoringProfile.MonitorAllProfileKey.
        /// </summary>
        public bool IsMonitorAll => Id == DbMonitoringProfile.MonitorAllProfileKey;

        public bool IsUsedForTestMonitoring
        {
            get => _isUsedForTestMonitoring;
            set => SetProperty(ref _isUsedForTestMonitoring, value);
        }

        /// <summary>
        /// The monitor-all profile, and any profile flagged as used for test monitoring, cannot be
        /// edited.
        /// </summary>
        public bool IsEditable => !IsMonitorAll && !IsUsedForTestMonitoring;

        /// <summary>
        /// The only check is the name; a null result makes IsValid true and lets Save proceed.
        /// </summary>
        public override string ValidationError
        {
            get
            {
                if (!Name.IsValid)
                {
                    return "Profile name is invalid or in use".Translate(3050);
                }

                return null;
            }
        }

        /// <summary>
        /// Always reports changes, so the profile is treated as having unsaved edits whenever it is
        /// asked.
        /// </summary>
        public override bool IsDirty => true;

        /// <summary>
        /// Persists the name and the flags; the Id must be known before any exclusion row is
        /// written, which is why the new-profile branch runs first.
        /// </summary>
        public void Save()
        {
            // An invalid profile is left unsaved without any error or exception.
            if (!IsValid)
            {
                return;
            }

            Name.Commit();
            if (IsNew)
            {
                // The Id returned by Add replaces 0 and keys every exclusion written below.
                Id = Database.Add(Name.Value);
                // IsNew is cleared before the security log entry is written, so a logging failure
                // cannot cause the profile to be added a second time.
                IsNew = false;
                // A failure to write the security log is logged and does not stop the exclusions
                // from being saved.
                try
                {
                    var securityLogMessage = MLStrings.SecurityLogEntryForMonitoringProfilesAdded.Replace("%1", Name.Value);
                    SecurityLogDB.writeSecurityLog(securityLogMessage, MLStrings.SecurityLogMonitoringProfilesWindowName);
                }
                catch (Exception e)
                {
                    LoggerProvider.Current.Log(e);
                }
            }
            else
            {
                Database.Update(Id, Name.Value);
                // For an existing profile, checked nodes and statuses have any stored exclusion
                // removed, so re-checking an item takes effect.
                Networks
                    .SelectMany(network => network.Nodes)
                    .Where(node => node.IsInProfile)
                    .ForEach(node =>
                    {
                        Database.DeleteExclusion(Id, node.Network.Id, node.Address);
                    });

                StatusClasses
                    .SelectMany(statusClass => statusClass.Statuses)
                    .Where(status => status.IsInProfile)
                    .ForEach(status =>
                    {
                        Database.DeleteExclusion(Id, status.Id);
                    });
            }

            // Runs for new and existing profiles alike: each unchecked node becomes an exclusion
            // keyed by profile, network and address.
            Networks
                .SelectMany(network => network.Nodes)
                .Where(node => !node.IsInProfile)
                .ForEach(node =>
                {
                    Database.AddExclusion(Id, node.Network.Id, node.Address);
                });

            StatusClasses
                .SelectMany(statusClass => statusClass.Statuses)
                .Where(status => !status.IsInProfile)
                .ForEach(status =>
                {
                    Database.AddExclusion(Id, status.Id);
                });

            // Raises IsDirty, ValidationError and IsValid so that bindings re-read the state after
            // saving.
            OnChange();
        }

        /// <summary>
        /// Returns an unsaved copy under the given name; the copy must be saved on its own to be
        /// stored.
        /// </summary>
        public MonitoringProfileViewModel Clone(string name)
        {
            return new MonitoringProfileViewModel(this, name);
        }
    }
}
