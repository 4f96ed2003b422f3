/*
 * Pairs a fixed query id with a bindable name. Through Prism's SetProperty, the name raises change
 * notification only when its value changes.
 */
using Prism.Mvvm;

namespace Matrix.Workstation.History.ViewModels
{
    internal sealed class QueryViewModel : BindableBase
    {
        private string _name;

        public QueryViewModel(int id)
        {
            Id = id;
        }

        public int Id { get; }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }
    }
}
