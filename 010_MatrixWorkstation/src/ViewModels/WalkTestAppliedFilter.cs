/*
 * Immutable record of one applied walk-test filter: the value compared against, the event property
 * it reads and the kind of comparison.
 */
namespace Matrix.Workstation.ViewModels
{
    internal sealed class WalkTestAppliedFilter
    {
        public WalkTestAppliedFilter(object value, string propertyName, WalkTestFilterType filterType)
        {
            this.Value = value;
            this.PropertyName = propertyName;
            this.FilterType = filterType;
        }

        public object Value { get; }

        public string PropertyName { get; }

        public WalkTestFilterType FilterType { get; }
    }
}
