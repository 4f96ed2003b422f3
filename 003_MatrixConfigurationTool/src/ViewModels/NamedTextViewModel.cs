using Prism.Mvvm;

namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    /// A named text of an item, edited in a grid; Id 0 is a row not yet stored. A row counts only
    /// with both a name and a value.
    /// </summary>
    internal abstract class NamedTextViewModel : BindableBase
    {
        private string _name;

        private string _value;

        protected NamedTextViewModel(int id, string name, string value)
        {
            Id = id;
            _name = name;
            _value = value;
        }

        public int Id { get; }

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        public string Value
        {
            get { return _value; }
            set { SetProperty(ref _value, value); }
        }

        public bool IsValid => !string.IsNullOrWhiteSpace(Name) && !string.IsNullOrWhiteSpace(Value);
    }
}
