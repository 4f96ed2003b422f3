/*
 * Pairs a DbIconLinkTypeEnum value with the display name supplied by the caller.
 */
using Matrix.Common;

namespace Matrix.ConfigurationTool.ViewModels
{
    internal sealed class LinkedMediaTypeViewModel : NamedEnumViewModel<DbIconLinkTypeEnum>
    {
        public LinkedMediaTypeViewModel(DbIconLinkTypeEnum value, string name)
            : base(value, name)
        {
        }
    }
}
