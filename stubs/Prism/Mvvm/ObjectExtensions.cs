// Stand-in for Prism's ObjectExtensions: the member that the suite calls.
using System;
using System.Collections.Generic;

namespace Prism.Mvvm
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Stores the value and runs changed; false, and nothing run, when the value is unchanged.
        /// </summary>
        public static bool SetField<T>(ref T field, T value, Action changed = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;

            field = value;
            changed?.Invoke();
            return true;
        }

        /// <summary>
        /// The same, called on the owner of the field (this.SetField(ref field, value, changed)).
        /// </summary>
        public static bool SetField<T>(this object owner, ref T field, T value, Action changed = null) => SetField(ref field, value, changed);
    }
}
