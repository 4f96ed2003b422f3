/*
 * Represents a sign server and its signs, keeping the server's Override flag in step with the
 * signs in both directions. Setting Override pushes the value down to every sign, while a sign's
 * Override change or any change to the collection recomputes the server flag from the signs. Going
 * offline empties the sign list.
 */
namespace Matrix.Workstation.Signs
{
    using System.ComponentModel;
    using System.Linq;
    using Infragistics.Collections;
    using Prism.Mvvm;

    internal sealed class SignServerViewModel : BindableBase
    {
        private bool _override;

        private bool _isOnline;

        private string _status;

        public SignServerViewModel(int id, string name)
        {
            Id = id;
            Name = name;

            Signs.ItemPropertyChanged += OnSignPropertyChange;
            Signs.CollectionChanged += (sender, e) => ReflectSignOverrideStatus();
        }

        public int Id { get; }

        public string Name { get; }

        public string Status
        {
            get => _status;

            set => SetProperty(ref _status, value);
        }

        public bool IsOnline
        {
            get => _isOnline;

            set
            {
                if (SetProperty(ref _isOnline, value))
                {
                    // Only a real change to false clears the signs, and that Clear raises
                    // CollectionChanged, which resets Override to false.
                    if (!value)
                    {
                        Signs.Clear();
                    }
                }
            }
        }

        public bool Override
        {
            get => _override;

            set
            {
                if (SetProperty(ref _override, value))
                {
                    Signs.ForEach(sign => sign.Override = value);
                }
            }
        }

        public ObservableCollectionExtended<SignViewModel> Signs { get; } = new ObservableCollectionExtended<SignViewModel>();

        private void ReflectSignOverrideStatus()
        {
            // Writes the backing field rather than the setter, so the recomputed value is not
            // pushed back onto the signs; an empty list gives false.
            _override = Signs.Count > 0 && Signs.All(s => s.Override);
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Override)));
        }

        private void OnSignPropertyChange(object sender, ItemPropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Override))
            {
                ReflectSignOverrideStatus();
            }
        }
    }
}
