/*
 * Choice item for reactivity, labelled with the enum's integer, a dash, then the given name.
 */
namespace Matrix.ConfigurationTool.ViewModels
{
    using Matrix.Common;
    using System.Globalization;

    internal sealed class ReactivityViewModel : NamedEnumViewModel<DbChemicalReactivityEnum>
    {
        public ReactivityViewModel(DbChemicalReactivityEnum value, string name)
            : base(value, $"{((int)value).ToString(CultureInfo.CurrentCulture)} - {name}")
        {
        }
    }
}
