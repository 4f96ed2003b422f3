/*
 * Immutable property and value pair for the explorer's property table; the second constructor runs
 * the label through Translate with a resource id before storing it.
 */
using Matrix.Common;

namespace Matrix.Workstation.ViewModels
{
    internal sealed class SystemExplorerPropertyValueViewModel
    {
        public SystemExplorerPropertyValueViewModel(string property, string value)
        {
            this.Property = property;
            this.Value = value;
        }

        public SystemExplorerPropertyValueViewModel(int propertyResourceId, string property, string value)
            : this(property.Translate(propertyResourceId), value)
        {
        }

        public string Property { get; }

        public string Value { get; }
    }
}
