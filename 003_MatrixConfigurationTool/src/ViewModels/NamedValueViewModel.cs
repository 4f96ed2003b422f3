using Prism.Mvvm;

namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    /// A choice of a list: a key with the name shown for it.
    /// </summary>
    internal class NamedValueViewModel : BindableBase
    {
        public NamedValueViewModel(int value, string name)
        {
            Value = value;
            Name = name;
        }

        public int Value { get; }

        public string Name { get; }
    }

    /// <summary>
    /// A choice of a list: an enum value with the name shown for it.
    /// </summary>
    internal abstract class NamedEnumViewModel<T> : BindableBase
        where T : struct
    {
        protected NamedEnumViewModel(T value, string name)
        {
            Value = value;
            Name = name;
        }

        public T Value { get; }

        public string Name { get; }
    }
}
