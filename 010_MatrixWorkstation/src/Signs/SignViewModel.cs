/*
 * Holds one sign's address, online state, status text, override flag and text lines, raising
 * change notifications so bindings and the parent server view model see updates.
 */
namespace Matrix.Workstation.Signs
{
    using System.Collections.ObjectModel;
    using Prism.Mvvm;

    internal sealed class SignViewModel : BindableBase
    {
        private string _status;

        private bool _override;

        private bool _isOnline;

        public SignViewModel(string address)
        {
            Address = address;
        }

        public string Address { get; }

        public bool IsOnline
        {
            get => _isOnline;

            set => SetProperty(ref _isOnline, value);
        }

        public string Status
        {
            get => _status;

            set => SetProperty(ref _status, value);
        }

        public bool Override
        {
            get => _override;

            // SignServerViewModel listens for this property's change to recompute its own
            // Override.
            set => SetProperty(ref _override, value);
        }

        public ObservableCollection<SignLineViewModel> Lines { get; } = new ObservableCollection<SignLineViewModel>();
    }
}
