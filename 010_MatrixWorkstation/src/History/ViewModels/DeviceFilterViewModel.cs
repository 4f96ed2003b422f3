/*
 * Holds one device entry in a filter tree. Its address and description are fixed at construction,
 * and its display name is settable and raises change notification.
 */
namespace Matrix.Workstation.History.ViewModels
{
    internal sealed class DeviceFilterViewModel : TreeFilterViewModel
    {
        private string _displayName;

        public DeviceFilterViewModel(string address, string description)
        {
            Address = address;
            Description = description;
        }

        public string DisplayName
        {
            get => _displayName;
            set => SetProperty(ref _displayName, value);
        }

        public string Address { get; }

        public string Description { get; }
    }
}
