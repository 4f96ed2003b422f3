/*
 * Presents a point-type category as an id and name pair, with the description translated through
 * the category's own resource number.
 */
namespace Matrix.ConfigurationTool.ViewModels
{
    using Matrix.Common;
    using Matrix.Common.Db;

    internal sealed class DeviceTypeCategoryViewModel : NamedValueViewModel
    {
        #region Constructors

        public DeviceTypeCategoryViewModel(PointTypeCategory category)
            : base(category.Id, category.Description.Translate(category.ResourceNumber))
        {
        }

        #endregion
    }
}
