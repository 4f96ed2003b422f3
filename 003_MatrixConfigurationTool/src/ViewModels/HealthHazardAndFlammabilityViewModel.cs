/*
 * Choice items for health hazard and flammability whose label puts the enum's integer first. For
 * example, a value whose integer is 3 and the name "Deadly" becomes "3 - Deadly".
 */
using System.Globalization;
using Matrix.Common;

namespace Matrix.ConfigurationTool.ViewModels
{
    internal sealed class HealthHazardViewModel : NamedEnumViewModel<DbChemicalHealthHazardEnum>
    {
        /// <summary>
        /// The integer is formatted with the current culture.
        /// </summary>
        public HealthHazardViewModel(DbChemicalHealthHazardEnum value, string name) : base(value, ((int) value).ToString(CultureInfo.CurrentCulture) + " - " + name)
        {
        }
    }

    internal sealed class FlammabilityViewModel : NamedEnumViewModel<DbChemicalFlammabilityEnum>
    {
        public FlammabilityViewModel(DbChemicalFlammabilityEnum value, string name) : base(value, ((int) value).ToString(CultureInfo.CurrentCulture) + " - " + name)
        {
        }
    }
}
