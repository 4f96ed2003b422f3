// Stand-in for Prism's BindableBaseExtensions: the member that the suite calls.
using System;

namespace Prism.Mvvm
{
    public static class BindableBaseExtensions
    {
        /// <summary>
        /// Stores the value and raises changed with the property name; false, and nothing raised,
        /// when the value is unchanged.
        /// </summary>
        public static bool SetProperty<T>(ref T field, T value, Action<string> changed, string propertyName) =>
            ObjectExtensions.SetField(ref field, value, () => changed?.Invoke(propertyName));
    }
}
