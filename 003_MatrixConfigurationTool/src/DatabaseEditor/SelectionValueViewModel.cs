using System.Collections.Generic;
using System.Linq;

namespace Matrix.ConfigurationTool.DatabaseEditor
{
    /// <summary>
    /// One of a list of choices. Only a choice of the list is taken; clearing selects the default
    /// choice, and a selection without one cannot be cleared.
    /// </summary>
    internal sealed class SelectionValueViewModel : PropertyValueViewModel<SelectorViewModel>
    {
        public SelectionValueViewModel(SelectorViewModel value, IReadOnlyCollection<SelectorViewModel> values, SelectorViewModel defaultValue = null)
            : base(value)
        {
            Values = values;
            DefaultValue = defaultValue;
        }

        public IReadOnlyCollection<SelectorViewModel> Values { get; }

        private SelectorViewModel DefaultValue { get; }

        public override bool ClearValue() => DefaultValue != null && SetValue(DefaultValue);

        protected override bool TryConvert(object value, out SelectorViewModel result)
        {
            result = value as SelectorViewModel;
            return result != null && Values.Contains(result);
        }
    }
}
