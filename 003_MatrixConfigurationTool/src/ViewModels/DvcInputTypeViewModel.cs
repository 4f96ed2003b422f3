/*
 * Pairs a digital input type enum value with its display name for selection lists.
 */
using Matrix.Common;

namespace Matrix.ConfigurationTool.ViewModels;

internal sealed class DvcInputTypeViewModel : NamedEnumViewModel<DbDvcInputInputTypeEnum>
{
    public DvcInputTypeViewModel(DbDvcInputInputTypeEnum value, string name)
        : base(value, name)
    {
    }
}
