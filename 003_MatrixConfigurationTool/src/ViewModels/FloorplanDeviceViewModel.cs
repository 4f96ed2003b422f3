using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Matrix.Common;
using Prism.Mvvm;
using DelegateCommand = Prism.Commands.DelegateCommand;

namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    /// A device (point) of the system tree beside floor plans; it is placed while it has icons on
    /// screens, and it is dragged onto a floor plan as its serialized text.
    /// </summary>
    internal sealed class FloorplanDeviceViewModel : BindableBase, IFloorplanSystemItemViewModel, IStringSerializable
    {
        private static readonly IComparer<FloorplanDeviceViewModel> ByName = Comparer<FloorplanDeviceViewModel>.Create((x, y) => Comparer<string>.Default.Compare(x.Name, y.Name));

        private string _description;
        private int _deviceType;
        private bool _isVisible;
        private bool _isSelected;
        private bool _isExpanded;

        /// <param name="icons">The device's icons already placed, or null.</param>
        public FloorplanDeviceViewModel(FloorplanNodeViewModel node, DbDevice device, FloorplanSystemViewModel system, IEnumerable<FloorplanDeviceIconViewModel> icons)
        {
            Node = node;
            System = system;
            Address = device.Address;
            _description = device.Description;
            _deviceType = device.DeviceType;
            Icons.AddRange(icons ?? new FloorplanDeviceIconViewModel[0]);
            Icons.CollectionChanged += (s, e) => RaisePropertyChanged(nameof(IsPlaced));
            NavigateCommand = new DelegateCommand(() => System.NavigateDevice(this));
        }

        private FloorplanSystemViewModel System { get; }

        public FloorplanNodeViewModel Node { get; }

        public string Address { get; }

        public string Description
        {
            get => _description;
            set
            {
                if (SetProperty(ref _description, value))
                {
                    RaisePropertyChanged(nameof(Name));
                }
            }
        }

        public int DeviceType
        {
            get => _deviceType;
            set => SetProperty(ref _deviceType, value);
        }

        /// <summary>
        /// The address, with " - description" when there is one.
        /// </summary>
        public string Name => Address.AppendIfNotEmpty(Description, " - {0}");

        /// <summary>
        /// The device's icons on screens; the editor adds and removes them as it places and deletes them.
        /// </summary>
        public ObservableCollection<FloorplanDeviceIconViewModel> Icons { get; } = new ObservableCollection<FloorplanDeviceIconViewModel>();

        public bool IsPlaced => Icons.Count > 0;

        /// <summary>
        /// Set by the system's filter.
        /// </summary>
        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public bool IsExpanded
        {
            get => _isExpanded;
            set => SetProperty(ref _isExpanded, value);
        }

        /// <summary>
        /// The words of the name that the system's search terms are matched against.
        /// </summary>
        public IEnumerable<string> SearchTerms => Name.ToSearchTerms();

        /// <summary>
        /// Shows the device on the floor plan.
        /// </summary>
        public ICommand NavigateCommand { get; }

        /// <summary>
        /// Adds a device created after loading to its node, in order.
        /// </summary>
        public void Insert()
        {
            Node.Devices.InsertSorted(this, ByName);
            if (IsVisible)
            {
                Node.VisibleDevices.InsertSorted(this, ByName);
            }
        }

        public void Remove()
        {
            Node.Devices.Remove(this);
            Node.VisibleDevices.Remove(this);
        }

        public string Serialize() => System.SerializeDevice(this);
    }
}
